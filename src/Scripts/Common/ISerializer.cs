namespace Scripts.Common
{
    /// <summary>
    /// Saves data to files or to the Resources folder and loads it back.
    /// </summary>
    public interface ISerializer
    {
        void Serialize<T>(string fullFilePath, T data);
        void SerializeToResources<T>(string fileName, T data);
        T Deserialize<T>(string fullFilePath);
        bool TryDeserialize<T>(string fullFilePath, out T result);
        T DeserializeFromResources<T>(string fileName);
    }
}
