/*
 * Builds a fixed, in-memory profile of mixer units, per-model channel rules and named actions, all
 * from the constructor. The constructor sets connection fields and a single input source, replaces
 * the shared text tables, then calls InicializarRutas and InicializarAcciones. Each of these two
 * methods creates fresh collections and fills them. Every action comes from NuevaAccion and goes
 * into the base class's actions collection; effect and layer actions also go into the lookup
 * dictionaries the properties expose. The properties hand out the live collections, so a caller's
 * changes are seen by every other reader of the same instance.
 */
using System;
using System.Collections.Generic;

using EvbeRo.ControladorVirtual;
using EvbeRo.Modelo;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// Everything is filled once, at construction; nothing here adds or removes entries afterwards.
    /// </summary>
    internal class VirtualControllerMap : ControllerProfileBase
    {
        /// <summary>
        /// Ends with 15 units in fixed order: seven with an Id and channel lists, then eight with
        /// only a name.
        /// </summary>
        private List<MixerDevice> m_Equipos;
        /// <summary>
        /// Filled by InicializarRutas with exactly two entries, one for XAIR and one for X32.
        /// </summary>
        private Dictionary<ModeloMezcladorDigitalEnum, ChannelRules> m_RutasVirtualesMezcladores;
        /// <summary>
        /// Only RegistraAccionCapa writes here, so this ends with the 12 channel-layer actions and
        /// none of the track, pad, automix or effect actions.
        /// </summary>
        private Dictionary<string, Accion> m_AccionesPorId;
        /// <summary>
        /// One entry per channel layer, 12 in all: LR, Bus1 and the value after it, Bus3 and the
        /// value after it, Bus5 to Bus9, and Bus10 and the value after it.
        /// </summary>
        private Dictionary<CapasCanalesEnum, Accion> m_AccionesPorCapa;
        /// <summary>
        /// Holds the eight effect actions keyed by message; they are the same objects the effects
        /// loop puts into actions.
        /// </summary>
        private Dictionary<string, Accion> m_AccionesPorEfecto;
        /// <summary>
        /// Seven entries, one for each effect except effect 6.
        /// </summary>
        private Dictionary<CapasEfectosEnum, Accion> m_AccionesPorCapaEfectos;
        /// <summary>
        /// This field is static but assigned in the instance constructor, so each new
        /// VirtualControllerMap replaces the collection every caller sees through Tables.
        /// </summary>
        private static TextTables s_Tablas;

        // Acciones de cada pista
        internal static readonly string[] formatosPista = new string[] {
            "Volume{0}",
            "Mute{0}",
            "Rec{0}",
            "Solo{0}",
            "KnobA{0}",
            "KnobB{0}",
            "Knob{0}"
        };

        public VirtualControllerMap()
        {
            password = "<password>";
            database = "<database>";
            host = "<host>";
            address = "<address>";
            userName = "<user>";
            path = "<password>";

            // A new list is assigned here, so this instance ends with exactly one source, Normal,
            // whatever the field held before.
            inputSources = new List<InputSource>();
            inputSources.Add(InputSource.Normal);

            // Two tables, Catalog and Table, are wrapped into the shared TextTables described on
            // s_Tablas.
            Dictionary<TextTableKey, ITextTable> tablas = new Dictionary<TextTableKey, ITextTable>();
            tablas.Add(TextTableKey.Catalog, new CatalogTexts());
            tablas.Add(TextTableKey.Table, new TableTexts());
            s_Tablas = new TextTables(tablas);

            InicializarRutas();
            InicializarAcciones();
        }

        /// <summary>
        /// Returns the field itself, so callers can modify the list that this instance holds.
        /// </summary>
        public List<MixerDevice> MixerDevices
        {
            get { return m_Equipos; }
        }

        public Dictionary<ModeloMezcladorDigitalEnum, ChannelRules> MixerChannelRules
        {
            get { return m_RutasVirtualesMezcladores; }
        }

        /// <summary>
        /// Filled only through RegistraAccionCapa, so it holds the layer actions keyed by message,
        /// not every named action.
        /// </summary>
        public Dictionary<string, Accion> NamedActions
        {
            get { return m_AccionesPorId; }
        }

        public Dictionary<CapasCanalesEnum, Accion> ChannelLayerActions
        {
            get { return m_AccionesPorCapa; }
        }

        public Dictionary<string, Accion> NamedEffectActions
        {
            get { return m_AccionesPorEfecto; }
        }

        public Dictionary<CapasEfectosEnum, Accion> EffectLayerActions
        {
            get { return m_AccionesPorCapaEfectos; }
        }

        /// <summary>
        /// Before any instance is constructed this reads null; after that it reads whatever the
        /// most recent constructor assigned.
        /// </summary>
        internal static TextTables Tables
        {
            get { return s_Tablas; }
        }

        //**********************************************************
        // Rutas
        //**********************************************************
        private void InicializarRutas()
        {
            m_Equipos = new List<MixerDevice>();

            var canalesEstereo = new List<CanalesEnum>();
            // Relies on Canal1 through Canal2 being consecutive enum values; every value in between
            // joins the stereo list.
            for (CanalesEnum canal = CanalesEnum.Canal1; canal <= CanalesEnum.Canal2; canal++)
            {
                canalesEstereo.Add(canal);
            }

            var canalesBases = new List<CanalesEnum>();
            // Relies on the same consecutive ordering for Canal3 through Canal4. This list is
            // later shared by units 2 and 6.
            for (CanalesEnum canal = CanalesEnum.Canal3; canal <= CanalesEnum.Canal4; canal++)
            {
                canalesBases.Add(canal);
            }

            // This is a copy, so adding Canal5 leaves canalesBases unchanged for units 2 and 6.
            var canalesBasesCentro = new List<CanalesEnum>(canalesBases);
            canalesBasesCentro.Add(CanalesEnum.Canal5);

            // Only units 1 and 2 set Modelo, to XAIR and X32, which are the two models given
            // entries in m_RutasVirtualesMezcladores.
            m_Equipos.Add(new MixerDevice
            {
                Nombre = "<equipo 1>",
                Modelo = ModeloMezcladorDigitalEnum.XAIR,
                Id = "1",
                CanalesGain = canalesEstereo
            });

            m_Equipos.Add(new MixerDevice
            {
                Nombre = "<equipo 2>",
                Modelo = ModeloMezcladorDigitalEnum.X32,
                Id = "2",
                CanalesGain = canalesBases
            });

            // The same list object, canalesBasesCentro, is passed as both the gain and USB
            // channels here and for units 4 and 7. Modelo is not set.
            m_Equipos.Add(new MixerDevice
            {
                Nombre = "<equipo 3>",
                Id = "3",
                CanalesGain = canalesBasesCentro,
                CanalesUSB = canalesBasesCentro
            });

            m_Equipos.Add(new MixerDevice
            {
                Nombre = "<equipo 4>",
                Id = "4",
                CanalesGain = canalesBasesCentro,
                CanalesUSB = canalesBasesCentro
            });

            // Units 5 and 6 reuse the lists of units 1 and 2 but leave Modelo at its default.
            m_Equipos.Add(new MixerDevice
            {
                Nombre = "<equipo 5>",
                Id = "5",
                CanalesGain = canalesEstereo
            });

            m_Equipos.Add(new MixerDevice
            {
                Nombre = "<equipo 6>",
                Id = "6",
                CanalesGain = canalesBases
            });

            m_Equipos.Add(new MixerDevice
            {
                Nombre = "<equipo 7>",
                Id = "7",
                CanalesGain = canalesBasesCentro,
                CanalesUSB = canalesBasesCentro
            });

            // Equipos sin canales asignados
            string[] nombres = new string[] {
                "<equipo 8>",
                "<equipo 9>",
                "<equipo 10>",
                "<equipo 11>",
                "<equipo 12>",
                "<equipo 13>",
                "<equipo 14>",
                "<equipo 15>"
            };

            // These units get only a name, with the default model; no index or channel lists
            // are set here.
            foreach (string nombre in nombres)
            {
                m_Equipos.Add(new MixerDevice
                {
                    Nombre = nombre
                });
            }

            // Only XAIR and X32 have rules. A lookup for any other model finds no
            // entry, and the indexer throws KeyNotFoundException.
            m_RutasVirtualesMezcladores = new Dictionary<ModeloMezcladorDigitalEnum, ChannelRules>
            {
                { ModeloMezcladorDigitalEnum.XAIR, new ChannelRules(ModeloMezcladorDigitalEnum.XAIR) },
                { ModeloMezcladorDigitalEnum.X32, new ChannelRules(ModeloMezcladorDigitalEnum.X32) }
            };
        }

        //**********************************************************
        // Acciones
        //**********************************************************
        private void InicializarAcciones()
        {
            // All four dictionaries are created before anything is added, because
            // RegistraAccionCapa, called further down, writes into two of them.
            m_AccionesPorId = new Dictionary<string, Accion>();
            m_AccionesPorCapa = new Dictionary<CapasCanalesEnum, Accion>();
            m_AccionesPorEfecto = new Dictionary<string, Accion>();
            m_AccionesPorCapaEfectos = new Dictionary<CapasEfectosEnum, Accion>();

            // Two tracks times seven formats gives 14 actions. Numbers are 1-based, so idPista 0
            // with "Volume{0}" yields "Volume1".
            for (int idPista = 0; idPista < 2; idPista++)
            {
                foreach (string formato in formatosPista)
                {
                    Accion accion = NuevaAccion(string.Format(formato, idPista + 1));
                    actions.Add(accion.Key, accion);
                }
            }

            // Four fixed messages, each used as its own key.
            string[] ids = new string[] {
                "<accion 1>",
                "<accion 2>",
                "<accion 3>",
                "<accion 4>"
            };

            foreach (string mensaje in ids)
            {
                actions.Add(mensaje, NuevaAccion(mensaje));
            }

            string opcion;
            // Eight pads keyed "<pad 1>" to "<pad 8>".
            for (int idPad = 0; idPad < 8; idPad++)
            {
                opcion = string.Format("<pad {0}>", idPad + 1);
                actions.Add(opcion, NuevaAccion(opcion));
            }

            // Grupos del automix
            foreach (AutomixGroupsEnum id in Enum.GetValues(typeof(AutomixGroupsEnum)))
            {
                // Adds one action per value of AutomixGroupsEnum, and its key comes from the
                // value's ToString, so renaming an enum member changes the key.
                opcion = string.Format("<automix {0}>", id.ToString());
                actions.Add(opcion, NuevaAccion(opcion));
            }

            // Eight passes with two actions each, 16 in all, alternating the two groups for each
            // pad number; idPad 0 adds "<pad grupo 1 1>" and then "<pad grupo 2 1>".
            for (int idPad = 0; idPad < 8; idPad++)
            {
                opcion = string.Format("<pad grupo 1 {0}>", idPad + 1);
                actions.Add(opcion, NuevaAccion(opcion));

                // Group 2
                opcion = string.Format("<pad grupo 2 {0}>", idPad + 1);
                actions.Add(opcion, NuevaAccion(opcion));
            }

            for (int idSoftkey = 0; idSoftkey < 6; idSoftkey++)
            {
                // Six softkeys give toggleInputInfo1 to toggleInputInfo6.
                opcion = string.Format("toggleInputInfo{0}", idSoftkey + 1);
                actions.Add(opcion, NuevaAccion(opcion));
            }

            // Acciones de efectos
            string[] efectos = new string[] {
                "<efecto 1>",
                "<efecto 2>",
                "<efecto 3>",
                "<efecto 4>",
                "<efecto 5>",
                "<efecto 6>",
                "<efecto 7>",
                "<efecto 8>"
            };

            foreach (string efecto in efectos)
            {
                Accion accion = NuevaAccion(efecto);
                actions.Add(efecto, accion);
                // Stores the same object just added to actions, so both lookups return one
                // instance for each effect.
                m_AccionesPorEfecto[accion.Key] = accion;

                // Every name in efectos has a case below, so capaEfecto is set by the time .Value
                // reads it. A name added to the list without a case would stay null, and .Value
                // would throw InvalidOperationException.
                CapasEfectosEnum? capaEfecto = null;
                switch (efecto)
                {
                    case "<efecto 2>":
                        capaEfecto = CapasEfectosEnum.Gain;
                        break;
                    case "<efecto 3>":
                        capaEfecto = CapasEfectosEnum.Gate;
                        break;
                    case "<efecto 4>":
                        capaEfecto = CapasEfectosEnum.Compresor;
                        break;
                    case "<efecto 5>":
                        capaEfecto = CapasEfectosEnum.Ecualizador;
                        break;
                    case "<efecto 6>":
                    // Effects 1 and 6 both map to Pan.
                    case "<efecto 1>":
                        capaEfecto = CapasEfectosEnum.Pan;
                        break;
                    case "<efecto 7>":
                        capaEfecto = CapasEfectosEnum.PreampHPF;
                        break;
                    case "<efecto 8>":
                        capaEfecto = CapasEfectosEnum.FadersToKnobs;
                        break;
                }

                // Effect 1 comes first and takes Pan, so adding effect 6 would repeat that
                // key and Add would throw. Pan therefore stays bound to effect 1, and effect
                // 6 is registered below as the LR layer action.
                if (efecto != "<efecto 6>")
                {
                    m_AccionesPorCapaEfectos.Add(capaEfecto.Value, accion);
                }
            }

            // Acciones por capa
            RegistraAccionCapa(NuevaAccion("<efecto 6>"), CapasCanalesEnum.LR);

            for (int idCapa = 0; idCapa < 2; idCapa++)
            {
                // Relies on Bus1 and the value after it being consecutive. For example,
                // idCapa 1 gives Bus1 + 1 with "<solista 2>".
                RegistraAccionCapa(NuevaAccion(string.Format("<solista {0}>", idCapa + 1)),
                                   (CapasCanalesEnum)((int)CapasCanalesEnum.Bus1 + idCapa));
            }

            for (int idCapa = 0; idCapa < 2; idCapa++)
            {
                // Relies on Bus3 and the value after it being consecutive. For example,
                // "<bases 2>" maps to Bus3 + 1.
                RegistraAccionCapa(NuevaAccion(string.Format("<bases {0}>", idCapa + 1)),
                                   (CapasCanalesEnum)((int)CapasCanalesEnum.Bus3 + idCapa));
            }

            // Bus5, Bus6 and Bus7 are named directly rather than derived by arithmetic.
            RegistraAccionCapa(NuevaAccion("<comunicaciones>"), CapasCanalesEnum.Bus5);
            RegistraAccionCapa(NuevaAccion("<alarmas>"), CapasCanalesEnum.Bus6);
            RegistraAccionCapa(NuevaAccion("<reloj>"), CapasCanalesEnum.Bus7);

            // Gathers four name and layer pairs first, then registers them in one loop. Each pair
            // uses a different layer, so the order of registration does not change the result.
            Dictionary<string, CapasCanalesEnum> capasPorNombre = new Dictionary<string, CapasCanalesEnum>();
            capasPorNombre.Add("<portatil>", CapasCanalesEnum.Bus8);
            capasPorNombre.Add("<mpx>", CapasCanalesEnum.Bus9);
            for (int idCapa = 0; idCapa < 2; idCapa++)
            {
                // Relies on Bus10 and the value after it being consecutive, so "<salida 1>" and
                // "<salida 2>" map to Bus10 and Bus10 + 1.
                capasPorNombre.Add(string.Format("<salida {0}>", idCapa + 1),
                                   (CapasCanalesEnum)((int)CapasCanalesEnum.Bus10 + idCapa));
            }

            foreach (var param in capasPorNombre)
            {
                RegistraAccionCapa(NuevaAccion(param.Key), param.Value);
            }

            // Acciones generales
            string[] keys = {
                "MostrarTipo",
                "MostrarNoteNumer",
                "ModeSearch",
                "ModePlay",
                "ModeWriteButton",
                "ModeWriteNote",
                "NSincroSeleccionado",
                "NShortCutsMidiRecibidos",
                "NMapeadosValidos",
                "NShortcutsTipo0Recibidos",
                "NShortcutsTipo128Recibidos",
                "NShortcutsTipo144Recibidos",
                "<evento 13>"
            };

            foreach (string key in keys)
            {
                // Uses the indexer rather than Add. These 13 keys go only into actions and into
                // none of the lookup dictionaries.
                actions[key] = NuevaAccion(key);
            }
        }

        /// <summary>
        /// Puts the action into actions and m_AccionesPorId under its message, and into
        /// m_AccionesPorCapa under its layer. Both dictionaries are written through the indexer, so
        /// a repeated message or layer keeps the last action. For "&lt;efecto 6&gt;", the LR object
        /// written here differs from the one already stored under that key in m_AccionesPorEfecto,
        /// and actions gets this newer one under the same key.
        /// </summary>
        private void RegistraAccionCapa(Accion accion, CapasCanalesEnum capa)
        {
            actions[accion.Key] = accion;
            m_AccionesPorId[accion.Key] = accion;
            m_AccionesPorCapa[capa] = accion;
        }

        /// <summary>
        /// Each call builds a new instance of kind Normal, so registering the same message twice
        /// gives two distinct objects.
        /// </summary>
        private static Accion NuevaAccion(string mensaje)
        {
            return new Accion
            {
                Key = mensaje,
                TipoAccion = ActionKind.Normal
            };
        }
    }
}
