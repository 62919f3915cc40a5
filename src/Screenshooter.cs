/*
 * Captures the screen shortly after each obstacle collision and can share that capture. The
 * collision event starts a coroutine that waits 0.8 seconds of scaled time and then the end of the
 * frame. It then frees the previous capture and renders this object's camera into a new Texture2D
 * kept in texture. Share writes that texture to a PNG under persistentDataPath and passes its path
 * to NativeShare, so a capture must exist before Share is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System.IO;

using Scripts.Common;
using Scripts.Core;

public class Screenshooter : Singleton<Screenshooter>
{
    [SerializeField]
    private RenderTexture m_texture;

    public Texture2D texture;
    string m_path;

    private NativeShare m_nativeShare;

    private GameManager _gameManager;

    private void Awake()
    {
        _gameManager = Singleton<GameManager>.Instance;
        m_nativeShare = GetComponent<NativeShare>();
        EventsManager.CollisionWithObstacle += takeScreenshoot;
    }

    private void OnDestroy()
    {
        EventsManager.CollisionWithObstacle -= takeScreenshoot;
    }

    private void takeScreenshoot()
    {
        StartCoroutine(Screenshoot());
    }

    private IEnumerator Screenshoot()
    {
        // Scaled time, so the wait lengthens if Time.timeScale is lowered and never ends while it
        // is zero.
        yield return new WaitForSeconds(0.8f);
        // Pixels are read at end of frame, after the frame's rendering has finished.
        yield return new WaitForEndOfFrame();

        // The last screenshot's texture is freed before a new one takes its place.
        if (texture != null)
        {
            Destroy(texture);
        }
        texture = CaptureScreenshot();
    }

    Texture2D CaptureScreenshot()
    {
        Camera cam = GetComponent<Camera>();
        // ReadPixels reads from RenderTexture.active, so the camera's target is made active for
        // the read and the previous one is restored afterwards; the camera needs a targetTexture.
        RenderTexture currentRT = RenderTexture.active;

        RenderTexture.active = cam.targetTexture;
        cam.Render();

        Texture2D image = new Texture2D(cam.targetTexture.width, cam.targetTexture.height, TextureFormat.RGB24, false);
        image.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
        image.Apply();
        RenderTexture.active = currentRT;
        return image;
    }

    public void Share()
    {
        SaveImageToFile();
        m_nativeShare.ShareScreenshotWithText("I earned new record!", m_path);
    }

    private void SaveImageToFile()
    {
        // The name is always record0.png, so each share overwrites the previous file.
        string filename = string.Format("record{0}.png", 0);
        var path = string.Format("{0}/{1}", Application.persistentDataPath, filename);

        byte[] _bytes = texture.EncodeToPNG();

        string combinedPath = Path.GetDirectoryName(path);

        if (!Directory.Exists(combinedPath))
        {
            Directory.CreateDirectory(combinedPath);
        }
        File.WriteAllBytes(path, _bytes);
        Debug.Log("Screenshot saved [ " + path + " ]");
        m_path = path;
    }
}
