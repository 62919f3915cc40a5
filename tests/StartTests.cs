using System.IO;
using Scripts.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void Start_ShowsSavedCoinsAndBestInTheFadedInStartWindow()
        {
            var scene = NewScene();
            Assert.Equal("[Start] coins 0 | best - | skin Skin1", scene.Status());
            GameManager.Instance.AddCoin(12);
            Quit(scene);

            scene = NewScene();
            Assert.Equal("[Start] coins 12 | best - | skin Skin1", scene.Status());
        }
    }
}
