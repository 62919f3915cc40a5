/*
 * Implements ISerializer with BinaryFormatter. Disk writes always get a .bytes extension and keep
 * a .bac copy of the old file that is deleted only after a successful write. Reads come either
 * from a Resources TextAsset or from a disk path. A SerializationException on read is logged and
 * turned into default(T) or false, and one on write is logged and rethrown.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;

namespace Scripts.Common
{
    public class BinarySerializer : ISerializer
    {
        public BinarySerializer()
        {

        }

        public void SerializeToResources<T>(string fileName, T data)
        {
            // Example: fileName "save" becomes dataPath/Resources/save, and Serialize then appends
            // .bytes, which Resources.Load finds under the bare name.
            string path = string.Format("{0}/{1}/{2}", Application.dataPath, "Resources", fileName);
            Serialize(path, data);
        }

        public void Serialize<T>(string fullFilePath, T data)
        {
            // Appended unconditionally, so "a.dat" becomes "a.dat.bytes", unlike the read methods,
            // which add it only when no extension is present.
            fullFilePath += ".bytes";
            // Called for its side effect of creating the directory and an empty file; the result
            // is ignored.
            PathExists(fullFilePath);
            string tempPath = fullFilePath + ".bac";

            // PathExists has just created the file if it was missing, so this is always true, and
            // a new file gets an empty backup.
            if (File.Exists(fullFilePath))
            {
                File.Copy(fullFilePath, tempPath, true);
            }

            // FileMode.Create truncates the existing file before writing.
            FileStream fs = new FileStream(fullFilePath, FileMode.Create);

            BinaryFormatter formatter = new BinaryFormatter();

            try
            {
                formatter.Serialize(fs, data);

                // On failure the backup is kept next to the possibly partial file; the finally
                // block still closes the stream.
                File.Delete(tempPath);
            }
            catch (SerializationException e)
            {
                Debug.LogError("Failed to serialize. Reason: " + e.Message);
                throw;
            }
            finally
            {
                fs.Close();
            }
        }

        public T DeserializeFromResources<T>(string fileName)
        {
            // The name is relative to a Resources folder and has no extension.
            TextAsset loadedTextAsset = Resources.Load<TextAsset>(fileName);

            if (loadedTextAsset == null)
            {
                Debug.Log("Nothing to load");
                // A missing asset and a failed read both yield default(T), which is null for
                // reference types.
                return default(T);
            }
            T result;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();

                using (MemoryStream stream = new MemoryStream(loadedTextAsset.bytes))
                {
                    result = (T)formatter.Deserialize(stream);
                }
            }
            catch (SerializationException e)
            {
                Debug.LogError("Failed to deserialize. Reason: " + e.Message);
                return default(T);
            }

            return result;
        }

        public T Deserialize<T>(string fullFilePath)
        {
            if (!Path.HasExtension(fullFilePath))
            {
                fullFilePath += ".bytes";
            }
            if (!File.Exists(fullFilePath))
            {
                Debug.Log("Nothing to load");

                return default(T);
            }

            // File read errors and a failed cast to T are not caught and propagate to the caller.
            byte[] buffer = File.ReadAllBytes(fullFilePath);
            T result;
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();

                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    result = (T)formatter.Deserialize(stream);
                }
            }
            catch (SerializationException e)
            {
                Debug.LogError("Failed to deserialize. Reason: " + e.Message);
                return default(T);
            }

            return result;
        }

        public bool TryDeserialize<T>(string fullFilePath, out T result)
        {
            // Set first so result is default on every false path.
            result = default(T);
            if (!Path.HasExtension(fullFilePath))
            {
                fullFilePath += ".bytes";
            }
            if (!File.Exists(fullFilePath))
            {
                Debug.Log("Nothing to load");

                return false;
            }

            byte[] buffer = File.ReadAllBytes(fullFilePath);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter();

                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    result = (T)formatter.Deserialize(stream);
                }
            }
            catch (SerializationException e)
            {
                Debug.LogError("Failed to deserialize. Reason: " + e.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns whether the file already existed; otherwise it creates the parent folders and an
        /// empty file, disposing the handle so a later FileStream can open it.
        /// </summary>
        private bool PathExists(string fullFilePath)
        {
            if (File.Exists(fullFilePath))
            {
                return true;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(fullFilePath));
            File.Create(fullFilePath).Dispose();

            return false;
        }
    }
}
