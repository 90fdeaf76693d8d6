namespace Core.Modelo
{
    using System;
    using System.Xml.Serialization;

    using Holders;

    public class Accion
    {
		private string key;
		private Holders.PhaseKind tipoAccion;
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
        /// Not serialized, so after XML loading this holds the field's default PhaseKind value.
        /// </summary>
        [XmlIgnore]
        public PhaseKind TipoAccion
        {
            get { return tipoAccion; } 
            set { tipoAccion = value;}
        }

        public Boolean IsSpecialAction()
        { if ((int)Holders.SingletonHolder31.Invoke(this) != Holders.KeyFactory.GetInt32(9060))
            { return (int)Holders.SingletonHolder31.Invoke(this) == Holders.KeyFactory.GetInt32(9064); }
            return Holders.KeyFactory.GetInt32(9068) != 0; }

        /// <summary>
        /// A discrete action fires on one control value, so two of them may share a control at
        /// different values; a Valor action takes the whole range.
        /// </summary>
        public Boolean HasCC()
        {
            return TipoAccion != PhaseKind.Valor;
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
            // _out is set only when the chosen part parses, so callers must handle null.
            int? _out =null;
            var am = Holders.Marker016.Invoke(this);
            char[] separators = new char[Holders.KeyFactory.GetInt32(9072)];
            separators[Holders.KeyFactory.GetInt32(9076)] = (char)Holders.KeyFactory.GetInt32(9080);
            string[] splitted = Holders.SharedHolder04.Call(am, separators);
            int an = 0;
            if (splitted.Length > Holders.KeyFactory.GetInt32(9084))
            {
                if(Holders.SharedHolder96.Invoke(splitted[splitted.Length - Holders.KeyFactory.GetInt32(9088)],out an)){Holders.DefaultHolder36.Invoke(ref _out,an);}
                    
            }
            return _out;
        }
        public static Boolean TryParseSuffixedKey(string candidate, string template, out int number)
        {

            if(Holders.InstanceHolder62.Call(template,Holders.Messages.Get(29212)))
            {
                var am = candidate;
                char[] separators = new char[Holders.KeyFactory.GetInt32(9092)];
                separators[Holders.KeyFactory.GetInt32(9096)] = (char)Holders.KeyFactory.GetInt32(9100);
                string[] splitted = Holders.SharedHolder04.Call(am, separators);
                if (Holders.SharedHolder96.Invoke(splitted[splitted.Length - Holders.KeyFactory.GetInt32(9104)], out number))
                {
                    // e is the template with every occurrence of the text tested above replaced.
                    var e = Holders.ReplaceHolder.Call(template, Holders.Messages.Get(29212),Holders.EmptyStringHolder.Invoke());
                    string am2 = null;
                    // am2 stays null when candidate is shorter than e, and that null goes into the
                    // final comparison.
                    if(Holders.LengthHolder.Call(candidate)>=Holders.LengthHolder.Call(e))
                    {am2 = Holders.SingletonHolder81.Call(candidate, Holders.KeyFactory.GetInt32(9108), Holders.LengthHolder.Call(e));}
                    return Holders.StringEqualityChecker.Invoke(am2, e);
                    
                }
                // number was already assigned by the out call above, as the compiler requires on
                // every return path.
                return Holders.KeyFactory.GetInt32(9112) != 0;
            }
            number = Holders.KeyFactory.GetInt32(9116);
            return Holders.StringEqualityChecker.Invoke(candidate, template);
        }

	}
}
