using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// The XML store of one list of stage configurations (root type Configuraciones), written with
    /// XmlSerializer and the extra configuration, controller and control types.
    /// </summary>
    public class DeviceProfile
    {
        private readonly string file;
        private readonly XmlSerializer serializer;
        private Configuraciones configuraciones = new Configuraciones();

        public DeviceProfile(string file, Type rootType, Type[] extraTypes)
        {
            this.file = file;
            serializer = new XmlSerializer(rootType, extraTypes);
        }

        public List<Configuracion> Configurations
        {
            get { return configuraciones.Items; }
        }

        /// <summary>
        /// True while there is no configuration to choose: a new one has to be created first.
        /// </summary>
        public bool RequiresNewFile
        {
            get { return Configurations.Count == 0; }
        }

        /// <summary>
        /// A missing file is an empty list; a file that does not parse throws.
        /// </summary>
        public void Load()
        {
            if (!File.Exists(file))
            {
                configuraciones = new Configuraciones();
                return;
            }
            using (Stream stream = File.OpenRead(file))
            {
                configuraciones = (Configuraciones)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Stamps the list with the current format version before it is saved.
        /// </summary>
        public void Refresh()
        {
            configuraciones.Version = Configuraciones.VERSION;
        }

        public void Save()
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(file));
            Directory.CreateDirectory(directory);
            using (Stream stream = File.Create(file))
            {
                serializer.Serialize(stream, configuraciones);
            }
        }

        public void Add(Configuracion configuracion)
        {
            Configurations.Add(configuracion);
        }

        public void Remove(Configuracion configuracion)
        {
            Configurations.Remove(configuracion);
        }
    }
}
