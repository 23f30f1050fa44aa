using System;
using System.IO;
using System.Xml.Serialization;

namespace Briberen
{
    /// <summary>
    /// Window positions and the sound choice, kept as XML in the user's application-data folder.
    /// </summary>
    public class Ini
    {
        public int FormMainX;
        public int FormMainY;
        public int FormMainW;
        public int FormMainH;

        public int FormSubX;
        public int FormSubY;
        public int FormSubW;
        public int FormSubH;

        public bool Sound;

        static string FileName
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    Path.Combine("Briberen", "Briberen.xml"));
            }
        }

        /// <summary>
        /// Returns the stored settings, or null when there are none or they can't be read.
        /// </summary>
        public Ini Open()
        {
            try
            {
                using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read))
                    return (Ini)new XmlSerializer(typeof(Ini)).Deserialize(fs);
            }
            catch
            {
                return null;
            }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            using (FileStream fs = new FileStream(FileName, FileMode.Create, FileAccess.Write))
                new XmlSerializer(typeof(Ini)).Serialize(fs, this);
        }
    }
}
