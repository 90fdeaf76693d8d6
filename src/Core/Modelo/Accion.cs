namespace Core.Modelo
{
    using System;
    using System.Xml.Serialization;

    using Holders;

    public class Accion
    {
		private string key;
		private Holders.ActionKind tipoAccion;
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances.
        /// </summary>
        public Accion()
        {}

        public string Key
        {
            get { return key; }
            // Any value, including null, is stored without checks.
            set { key = value;
            }
        }

        /// <summary>
        /// Not serialized, so after XML loading this holds the field's default ActionKind value.
        /// </summary>
        [XmlIgnore]
        public ActionKind TipoAccion
        {
            get { return tipoAccion; } 
            set { tipoAccion = value;}
        }

        public Boolean IsSpecialAction()
        { if ((int)TipoAccion != Holders.KeyFactory.GetInt32(9060))
            { return (int)TipoAccion == Holders.KeyFactory.GetInt32(9064); }
            return Holders.KeyFactory.GetInt32(9068) != 0; }

        /// <summary>
        /// A discrete action fires on one control value, so two of them may share a control at
        /// different values; a Valor action takes the whole range.
        /// </summary>
        public Boolean HasCC()
        {
            return TipoAccion != ActionKind.Valor;
        }



        /// <summary>
        /// A copy of the action, under key when one is given.
        /// </summary>
        public Accion Clonar(string key)
        {
            Accion copia = new Accion();
            copia.Key = key ?? Key;
            copia.TipoAccion = TipoAccion;
            return copia;
        }

        public int? GetTrailingNumber()
        {
            // result is set only when the chosen part parses, so callers must handle null.
            int? result =null;
            char[] separators = new char[Holders.KeyFactory.GetInt32(9072)];
            separators[Holders.KeyFactory.GetInt32(9076)] = (char)Holders.KeyFactory.GetInt32(9080);
            string[] splitted = Key.Split(separators);
            int number = 0;
            if (splitted.Length > Holders.KeyFactory.GetInt32(9084))
            {
                if(int.TryParse(splitted[splitted.Length - Holders.KeyFactory.GetInt32(9088)],out number)){result = number;}
                    
            }
            return result;
        }
        public static Boolean TryParseSuffixedKey(string candidate, string template, out int number)
        {

            if(template.Contains(Holders.Messages.Get(29212)))
            {
                char[] separators = new char[Holders.KeyFactory.GetInt32(9092)];
                separators[Holders.KeyFactory.GetInt32(9096)] = (char)Holders.KeyFactory.GetInt32(9100);
                string[] splitted = candidate.Split(separators);
                if (int.TryParse(splitted[splitted.Length - Holders.KeyFactory.GetInt32(9104)], out number))
                {
                    // prefix is the template with every occurrence of the text tested above replaced.
                    var prefix = template.Replace(Holders.Messages.Get(29212),string.Empty);
                    string candidatePrefix = null;
                    // candidatePrefix stays null when candidate is shorter than prefix, and that null goes into the
                    // final comparison.
                    if(candidate.Length>=prefix.Length)
                    {candidatePrefix = candidate.Substring(Holders.KeyFactory.GetInt32(9108), prefix.Length);}
                    return string.Equals(candidatePrefix, prefix);
                    
                }
                // number was already assigned by the out call above, as the compiler requires on
                // every return path.
                return Holders.KeyFactory.GetInt32(9112) != 0;
            }
            number = Holders.KeyFactory.GetInt32(9116);
            return string.Equals(candidate, template);
        }

	}
}
