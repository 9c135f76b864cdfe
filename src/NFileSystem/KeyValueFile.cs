/*
 * Stores key-value pairs in a JSON file under the application's persistent data path, loading it
 * once at construction and keeping the parsed data in memory. Each write sets one key and then
 * rewrites the whole file, while reads come from memory alone.
 */
using LitJson;
using UnityEngine;
using System.IO;
using NUtilities;

namespace NFileSystem
{
    public class KeyValueFile
    {
        public KeyValueFile(string fileName)
        {
            this.fileName = fileName;
            string path = Application.persistentDataPath + "/" + fileName;
            if (File.Exists(path))
            {
                using (StreamReader reader = new StreamReader(path))
                {
                    string fileContentsString = reader.ReadToEnd();
                    fileContents = JsonMapper.ToObject(fileContentsString);
                }
            }
            else
            {
                // With no file yet, starts from an empty JsonData, which becomes an object when
                // the first key is written.
                fileContents = new JsonData();
            }
        }

        private void Write()
        {
            using (StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/" + fileName))
            {
                string fileContentsString = fileContents.ToJson();
                Util.LogDebug(ELogTag.FILE_SYSTEM, "file contents being written: {0}", fileContentsString);
                writer.Write(fileContentsString);
            }
        }

        public void Write(string key, string value)
        {
            fileContents[key] = value;
            Write();
        }

        public void Write(string key, int value)
        {
            fileContents[key] = value;
            Write();
        }

        public void Write(string key, float value)
        {
            fileContents[key] = value;
            Write();
        }

        public string ReadString(string key)
        {
            return (string)fileContents[key];
        }

        public int ReadInt(string key)
        {
            return (int)fileContents[key];
        }

        public float ReadFloat(string key)
        {
            // Floating-point numbers are held as double in JsonData, so the value is read as
            // double and then narrowed to float.
            return (float)(double)fileContents[key];
        }

        private JsonData fileContents;
        private string fileName;
    }
}
