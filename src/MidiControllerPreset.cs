/*
 * Builds a fixed, process-wide table of MIDI controller presets and lets callers look one up by
 * model. The static constructor runs LoadPresets once. LoadPresets fills each entry's fields from
 * integer settings read through KeyFactory, and its name from either the Textos table or
 * Messages.Get, then publishes the finished list in the static presets field. Presets exposes that
 * list, FindByModel searches it in order, and ToString picks each entry's display string. Every
 * preset first gets IsLegacy and Layer from the instance constructor, and its object initializer
 * can then override them.
 */
namespace Holders
{
    /// <summary>
    /// Instances are plain mutable records: every field is public and writable, so a caller that
    /// edits an entry taken from Presets changes it for every later reader.
    /// </summary>
    public class MidiControllerPreset
    {
        /// <summary>
        /// Filled by casting a settings integer straight to the enum, with no range check; a value
        /// not defined in the enum is stored unchanged and matches in FindByModel only when the
        /// caller passes that same raw value.
        /// </summary>
        public Core.Modelo.ModelosControladoresMIDIEnum Model;
        public Core.Modelo.TiposControladorasMIDIEnum ControllerType;
        /// <summary>
        /// Set on every entry in LoadPresets, the first two from the Textos table and the rest
        /// through Messages.Get; ToString returns it only when Number is null.
        /// </summary>
        public string Name;
        /// <summary>
        /// ToString reads this field's HasValue and Value to choose what to show.
        /// </summary>
        public int? Number;
        /// <summary>
        /// Null on the first two entries and on the entry that sets MinValue and MaxValue; every
        /// other entry wraps a settings integer here, so it always has a value there.
        /// </summary>
        public int? Value;
        /// <summary>
        /// MinValue and MaxValue are assigned together on one entry only and stay null on all
        /// others; nothing in this class checks that MinValue is not above MaxValue.
        /// </summary>
        public int? MinValue;
        public int? MaxValue;
        /// <summary>
        /// Flags not named in an entry's initializer keep the default false; for example, only the
        /// first entry sets IsActive and IsVisible, so both read false on every other entry.
        /// </summary>
        public bool IsEnabled;
        public bool IsInverted;
        public bool IsRelative;
        public bool IsLocked;
        public bool IsToggle;
        public bool IsMuted;
        public bool IsAbsolute;
        public bool IsSmoothed;
        public bool IsSustained;
        public bool IsPolyphonic;
        public bool IsActive;
        public bool IsHidden;
        public bool IsVisible;
        public bool IsLegacy;
        /// <summary>
        /// Only one entry assigns Priority, so on the rest it is null and any comparison of
        /// priorities must handle a missing value.
        /// </summary>
        public int? Priority;
        /// <summary>
        /// Set by the instance constructor for every preset and overwritten by one entry's
        /// initializer; the int-to-byte cast keeps only the low eight bits in the default unchecked
        /// context, so a stored 300 becomes 44.
        /// </summary>
        public byte Layer;
        public bool IsFavorite;
        public bool IsReadOnly;
        public bool UsesAftertouch;
        public bool UsesPitchBend;
        /// <summary>
        /// Presets hands out this same instance, not a copy, so an addition or removal by any
        /// caller is seen by FindByModel and every other reader.
        /// </summary>
        private static System.Collections.Generic.List<MidiControllerPreset> presets;
        /// <summary>
        /// The runtime runs this once, before the first static member access or instance creation.
        /// If any read inside LoadPresets throws, the type initializer fails and every later use of
        /// the class throws TypeInitializationException.
        /// </summary>
        static MidiControllerPreset()
        {
            LoadPresets();
        }
        /// <summary>
        /// Runs before any object initializer, so the IsLegacy and Layer read here are defaults
        /// that an initializer in LoadPresets may replace; one entry overrides IsLegacy and another
        /// overrides Layer. A preset created with new anywhere else also reads both settings.
        /// </summary>
        public MidiControllerPreset()
        {
            // Any non-zero setting counts as true, the same rule ReadFlag applies.
            IsLegacy = KeyFactory.GetInt(9800) != 0;
            Layer = (byte)KeyFactory.GetInt(9804);
        }
        public static System.Collections.Generic.List<MidiControllerPreset> Presets
        {
            get
            {
                return presets;
            }
        }
        /// <summary>
        /// Scans Presets in list order and returns the first entry whose Model equals the argument,
        /// or null when none does. Each Model comes from a setting, so two entries can hold the
        /// same value; the earlier one in LoadPresets then wins and the later one can't be reached
        /// through this method.
        /// </summary>
        public static MidiControllerPreset FindByModel(Core.Modelo.ModelosControladoresMIDIEnum model)
        {
            return System.Linq.Enumerable.FirstOrDefault<MidiControllerPreset>(System.Linq.Enumerable.Where<MidiControllerPreset>(Presets, preset => preset.Model == model));
        }

        /// <summary>
        /// Turns a setting into a bool by testing for non-zero, so 1, 2 and -1 all give true and
        /// only 0 gives false.
        /// </summary>
        private static bool ReadFlag(int key)
        {
            return KeyFactory.GetInt(key) != 0;
        }

        /// <summary>
        /// Builds 25 entries in a fixed order, which decides ties in FindByModel. The keys read run
        /// unbroken from 9120 to 9796 in steps of four, each entry starting with Model then
        /// ControllerType, and the constructor's two keys follow at 9800 and 9804. A key added to
        /// any entry must not reuse one of these.
        /// </summary>
        private static void LoadPresets()
        {
            System.Collections.Generic.List<MidiControllerPreset> list = new System.Collections.Generic.List<MidiControllerPreset>();
            // Name here comes from Textos at an index read from one key, while ToString indexes
            // Textos by Number, which is read from another key; the two indexes need not agree.
            MidiControllerPreset preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9120),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9124),
                Name = AppConfig.Tables.Textos[KeyFactory.GetInt(9128)],
                Number = new int?(KeyFactory.GetInt(9132)),
                IsEnabled = ReadFlag(9136),
                IsInverted = ReadFlag(9140),
                IsRelative = ReadFlag(9144),
                IsLocked = ReadFlag(9148),
                IsMuted = ReadFlag(9152),
                IsSmoothed = ReadFlag(9156),
                IsVisible = ReadFlag(9160),
                IsActive = ReadFlag(9164)
            };
            list.Add(preset);
            // Same shape as the first entry but without IsMuted, IsSmoothed, IsVisible and
            // IsActive, which stay false.
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9168),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9172),
                Name = AppConfig.Tables.Textos[KeyFactory.GetInt(9176)],
                Number = new int?(KeyFactory.GetInt(9180)),
                IsEnabled = ReadFlag(9184),
                IsInverted = ReadFlag(9188),
                IsRelative = ReadFlag(9192),
                IsLocked = ReadFlag(9196)
            };
            list.Add(preset);
            // From here on, each Name comes from Messages.Get with a fixed id and Value is set
            // instead of Number; Name is listed before ControllerType in this initializer, unlike
            // most entries.
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9200),
                Name = Messages.Get(29221),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9204),
                Value = new int?(KeyFactory.GetInt(9208)),
                IsEnabled = ReadFlag(9212),
                IsRelative = ReadFlag(9216)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9220),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9224),
                Name = Messages.Get(29290),
                Value = new int?(KeyFactory.GetInt(9228)),
                IsEnabled = ReadFlag(9232),
                IsRelative = ReadFlag(9236)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9240),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9244),
                Name = Messages.Get(29369),
                Value = new int?(KeyFactory.GetInt(9248)),
                IsEnabled = ReadFlag(9252),
                IsRelative = ReadFlag(9256)
            };
            list.Add(preset);
            // The first entry to read IsToggle, IsAbsolute, IsSustained, IsPolyphonic and
            // IsHidden; the next entry repeats the same set and adds Layer.
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9260),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9264),
                Name = Messages.Get(29454),
                Value = new int?(KeyFactory.GetInt(9268)),
                IsEnabled = ReadFlag(9272),
                IsRelative = ReadFlag(9276),
                IsToggle = ReadFlag(9280),
                IsAbsolute = ReadFlag(9284),
                IsSustained = ReadFlag(9288),
                IsPolyphonic = ReadFlag(9292),
                IsHidden = ReadFlag(9296)
            };
            list.Add(preset);
            // The only entry whose initializer sets Layer, replacing the value the constructor
            // read from its own key.
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9300),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9304),
                Name = Messages.Get(29523),
                Value = new int?(KeyFactory.GetInt(9308)),
                IsEnabled = ReadFlag(9312),
                IsRelative = ReadFlag(9316),
                IsToggle = ReadFlag(9320),
                IsAbsolute = ReadFlag(9324),
                IsSustained = ReadFlag(9328),
                IsPolyphonic = ReadFlag(9332),
                IsHidden = ReadFlag(9336),
                Layer = (byte)KeyFactory.GetInt(9340)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9344),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9348),
                Name = Messages.Get(29610),
                Value = new int?(KeyFactory.GetInt(9352)),
                IsEnabled = ReadFlag(9356),
                IsRelative = ReadFlag(9360),
                IsSmoothed = ReadFlag(9364)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9368),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9372),
                Name = Messages.Get(29675),
                Value = new int?(KeyFactory.GetInt(9376)),
                IsEnabled = ReadFlag(9380),
                IsRelative = ReadFlag(9384),
                IsSmoothed = ReadFlag(9388)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9392),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9396),
                Name = Messages.Get(29742),
                Value = new int?(KeyFactory.GetInt(9400)),
                IsEnabled = ReadFlag(9404),
                IsRelative = ReadFlag(9408),
                IsSmoothed = ReadFlag(9412)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9416),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9420),
                Name = Messages.Get(29807),
                Value = new int?(KeyFactory.GetInt(9424)),
                IsEnabled = ReadFlag(9428),
                IsRelative = ReadFlag(9432),
                IsSmoothed = ReadFlag(9436)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9440),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9444),
                Name = Messages.Get(29874),
                Value = new int?(KeyFactory.GetInt(9448)),
                IsEnabled = ReadFlag(9452),
                IsRelative = ReadFlag(9456),
                IsAbsolute = ReadFlag(9460),
                IsPolyphonic = ReadFlag(9464),
                IsToggle = ReadFlag(9468)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9472),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9476),
                Name = Messages.Get(29941),
                Value = new int?(KeyFactory.GetInt(9480)),
                IsEnabled = ReadFlag(9484),
                IsRelative = ReadFlag(9488),
                IsAbsolute = ReadFlag(9492),
                IsToggle = ReadFlag(9496)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9500),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9504),
                Name = Messages.Get(30014),
                Value = new int?(KeyFactory.GetInt(9508)),
                IsEnabled = ReadFlag(9512),
                IsRelative = ReadFlag(9516),
                IsAbsolute = ReadFlag(9520),
                IsPolyphonic = ReadFlag(9524),
                IsToggle = ReadFlag(9528)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9532),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9536),
                Name = Messages.Get(30079),
                Value = new int?(KeyFactory.GetInt(9540)),
                IsEnabled = ReadFlag(9544),
                IsRelative = ReadFlag(9548),
                IsAbsolute = ReadFlag(9552),
                IsToggle = ReadFlag(9556)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9560),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9564),
                Name = Messages.Get(30146),
                Value = new int?(KeyFactory.GetInt(9568)),
                IsEnabled = ReadFlag(9572),
                IsRelative = ReadFlag(9576)
            };
            list.Add(preset);
            // The only entry that sets Priority.
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9580),
                Name = Messages.Get(30191),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9584),
                Value = new int?(KeyFactory.GetInt(9588)),
                IsEnabled = ReadFlag(9592),
                IsRelative = ReadFlag(9596),
                IsAbsolute = ReadFlag(9600),
                Priority = new int?(KeyFactory.GetInt(9604))
            };
            list.Add(preset);
            // The only entry that sets IsLegacy in its initializer, so its value comes from this
            // entry's own key rather than the constructor's key.
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9608),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9612),
                Name = Messages.Get(30246),
                Value = new int?(KeyFactory.GetInt(9616)),
                IsEnabled = ReadFlag(9620),
                IsRelative = ReadFlag(9624),
                IsLegacy = ReadFlag(9628)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9632),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9636),
                Name = Messages.Get(30293),
                Value = new int?(KeyFactory.GetInt(9640)),
                IsEnabled = ReadFlag(9644),
                IsRelative = ReadFlag(9648)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9652),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9656),
                Name = Messages.Get(30344),
                Value = new int?(KeyFactory.GetInt(9660)),
                IsEnabled = ReadFlag(9664),
                IsRelative = ReadFlag(9668)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9672),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9676),
                Name = Messages.Get(30405),
                Value = new int?(KeyFactory.GetInt(9680)),
                IsEnabled = ReadFlag(9684),
                IsRelative = ReadFlag(9688)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9692),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9696),
                Name = Messages.Get(30440),
                Value = new int?(KeyFactory.GetInt(9700)),
                IsEnabled = ReadFlag(9704),
                IsRelative = ReadFlag(9708)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9712),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9716),
                Name = Messages.Get(30485),
                Value = new int?(KeyFactory.GetInt(9720)),
                IsEnabled = ReadFlag(9724),
                IsRelative = ReadFlag(9728)
            };
            list.Add(preset);
            // The only entry with a range instead of a single value: MinValue and MaxValue are set
            // and Value stays null. It is also the only entry that reads UsesAftertouch,
            // UsesPitchBend, IsFavorite and IsReadOnly.
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9732),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9736),
                Name = Messages.Get(30526),
                MinValue = new int?(KeyFactory.GetInt(9740)),
                MaxValue = new int?(KeyFactory.GetInt(9744)),
                IsEnabled = ReadFlag(9748),
                IsInverted = ReadFlag(9752),
                IsRelative = ReadFlag(9756),
                IsLocked = ReadFlag(9760),
                UsesAftertouch = ReadFlag(9764),
                UsesPitchBend = ReadFlag(9768),
                IsFavorite = ReadFlag(9772),
                IsReadOnly = ReadFlag(9776)
            };
            list.Add(preset);
            preset = new MidiControllerPreset
            {
                Model = (Core.Modelo.ModelosControladoresMIDIEnum)KeyFactory.GetInt(9780),
                ControllerType = (Core.Modelo.TiposControladorasMIDIEnum)KeyFactory.GetInt(9784),
                Name = Messages.Get(30575),
                Value = new int?(KeyFactory.GetInt(9788)),
                IsEnabled = ReadFlag(9792),
                IsRelative = ReadFlag(9796)
            };
            list.Add(preset);
            // The list is published only after every entry is built, so presets stays null if an
            // exception hits part-way, and the failed type initializer then blocks any further use
            // of the class.
            presets = list;
        }
        /// <summary>
        /// A preset whose Number has a value is displayed through a resource
        /// lookup based on Number. Every other preset falls back to the stored Name. Only the first
        /// two entries set Number, so the rest are shown by Name alone.
        /// </summary>
        public override string ToString()
        {
            // For example, if the first entry's Number setting reads 5, this returns Textos[5],
            // even though that entry's Name was taken from Textos at the index held by a different
            // setting.
            if (Number.HasValue)
            {
                return AppConfig.Tables.Textos[Number.Value];
            }
            return Name;
        }
    }
}
