/*
 * Thin facade that forwards every save and load to a serializer held behind ISerializer, leaving
 * paths, extensions and error handling to it.
 */
using UnityEngine;

namespace Scripts.Common
{
    /// <summary>
    /// Save data to disk or to the Resources folder and load it back through a serializer
    /// </summary>
    public class DataManager
    {
        private ISerializer serializer;

        public DataManager()
        {
            // The concrete format is fixed here; every DataManager uses binary serialization.
            serializer = new BinarySerializer();

        }

        public void Save<T>(string fullFilePath, T data)
        {
            serializer.Serialize(fullFilePath, data);
        }

        public void SaveToResources<T>(string fileName, T data)
        {
            serializer.SerializeToResources(fileName, data);
        }
        public T Load<T>(string fullFilePath)
        {
            return serializer.Deserialize<T>(fullFilePath);
        }
        /// <summary>
        /// True only when the file exists and deserialized; otherwise result is default(T).
        /// </summary>
        public bool TryLoad<T>(string fullFilePath, out T result)
        {
            return serializer.TryDeserialize(fullFilePath, out result);
        }

        public T LoadFromResources<T>(string fileName)
        {
            return serializer.DeserializeFromResources<T>(fileName);
        }
    }
}
