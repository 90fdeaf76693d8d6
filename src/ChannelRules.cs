/*
 * Builds and serves lookup data for channel and layer enum values: static display-name tables
 * shared by every instance, plus per-instance lists and a layer-to-channel map chosen by the mixer
 * model passed to the constructor. The static constructor fills the channel names, channel labels
 * and layer names once, and subscribes OnConfigChanged so that effect names are rebuilt whenever
 * TextTables raises ConfigurationChanged. The instance constructor picks counts and lists for one
 * of two models, then derives LayerChannelMap from the visible layers, the channel order and the
 * effect-return count. The remaining methods classify layers and channels by range tests whose
 * bounds all come from ConstantTable, convert values between the generic enums and the per-model
 * enums by member name, and map a channel to a layer-plus-channel pair and back.
 */
using EvbeRo.ControladorVirtual;
using EvbeRo.Modelo;
using System;
using System.Collections.Generic;

namespace Holders
{
    /// <summary>
    /// An instance is bound to one model for its whole life, and most of its lists are exposed as
    /// live references. The name dictionaries are static, so changing one through a property
    /// affects every instance.
    /// </summary>
    internal class ChannelRules
    {
        public static int ChannelLimit;
        public static int LayerLimit;

        /// <summary>
        /// Taken from ConstantTable inside each constructor branch rather than copied from the
        /// constructor argument. The per-model methods below (CanRouteLeft, CanRouteRight,
        /// GetChannelNumber, GetLayerNumber) branch on this field, not on the argument.
        /// </summary>
        private ModeloMezcladorDigitalEnum _mixer;

        /// <summary>
        /// The counts are assigned only inside the two model branches of the constructor, so for
        /// any other model they keep their default of zero. Only _fxReturnCount feeds back into
        /// this class, where it sets the upper bound of the effect channel loop.
        /// </summary>
        private int _inputChannelCount;
        private int _outputChannelCount;
        private int _auxSendCount;
        private int _effectSlotCount;
        private int _fxReturnCount;
        private int _busCount;

        /// <summary>
        /// Static tables filled in the static constructor, except _effectNames. That one stays null
        /// until OnConfigChanged runs for the first ConfigurationChanged event.
        /// </summary>
        private static Dictionary<CanalesEnum, string> _channelNames;
        private static Dictionary<CanalesEnum, string> _channelLabels;
        private static Dictionary<CapasCanalesEnum, string> _layerNames;
        private static Dictionary<CapasEfectosEnum, string> _effectNames;

        /// <summary>
        /// All set per model in the constructor. _layerChannelMap is derived from _visibleLayers
        /// and _channelOrder only at construction time and is not rebuilt when either list is later
        /// replaced.
        /// </summary>
        private List<CanalesEnum> _channelOrder;
        private List<CapasCanalesEnum> _layers;
        private List<CapasCanalesEnum> _visibleLayers;
        private List<CanalesEnum> _activeChannels;
        private Dictionary<CapasCanalesEnum, List<CanalesEnum>> _layerChannelMap;

        /// <summary>
        /// Runs once before the first use of the class. It builds every static name table except
        /// effect names, then hooks the configuration event that supplies those.
        /// </summary>
        static ChannelRules()
        {
            // The fixed entries go in first. The loops below write through the indexer rather than
            // Add, so a loop value that matches one of these keys overwrites its fixed name
            // instead of throwing.
            _channelNames = new Dictionary<CanalesEnum, string>
            {
                { (CanalesEnum)ConstantTable.GetValue(21380), StringTable.GetString(110129) },
                { (CanalesEnum)ConstantTable.GetValue(21384), StringTable.GetString(110136) },
                { (CanalesEnum)ConstantTable.GetValue(21388), StringTable.GetString(110145) },
                { (CanalesEnum)ConstantTable.GetValue(21392), StringTable.GetString(110154) },
                { (CanalesEnum)ConstantTable.GetValue(21396), StringTable.GetString(110163) },
                { (CanalesEnum)ConstantTable.GetValue(21400), StringTable.GetString(110172) },
                { (CanalesEnum)ConstantTable.GetValue(21404), StringTable.GetString(110181) },
                { (CanalesEnum)ConstantTable.GetValue(21408), StringTable.GetString(110190) },
                { (CanalesEnum)ConstantTable.GetValue(21412), StringTable.GetString(110199) },
                { (CanalesEnum)ConstantTable.GetValue(21416), StringTable.GetString(110208) },
                { (CanalesEnum)ConstantTable.GetValue(21420), StringTable.GetString(110217) },
                { (CanalesEnum)ConstantTable.GetValue(21424), StringTable.GetString(110226) },
                { (CanalesEnum)ConstantTable.GetValue(21428), StringTable.GetString(110235) },
                { (CanalesEnum)ConstantTable.GetValue(21432), StringTable.GetString(110244) },
                { (CanalesEnum)ConstantTable.GetValue(21436), StringTable.GetString(110253) },
                { (CanalesEnum)ConstantTable.GetValue(21440), StringTable.GetString(110262) },
                { (CanalesEnum)ConstantTable.GetValue(21444), StringTable.GetString(110271) },
                { (CanalesEnum)ConstantTable.GetValue(21448), StringTable.GetString(110280) },
                { (CanalesEnum)ConstantTable.GetValue(21452), StringTable.GetString(110289) },
                { (CanalesEnum)ConstantTable.GetValue(21456), StringTable.GetString(110298) },
                { (CanalesEnum)ConstantTable.GetValue(21460), StringTable.GetString(110307) },
                { (CanalesEnum)ConstantTable.GetValue(21464), StringTable.GetString(110316) },
                { (CanalesEnum)ConstantTable.GetValue(21468), StringTable.GetString(110325) },
                { (CanalesEnum)ConstantTable.GetValue(21472), StringTable.GetString(110334) },
                { (CanalesEnum)ConstantTable.GetValue(21476), StringTable.GetString(110343) },
                { (CanalesEnum)ConstantTable.GetValue(21480), StringTable.GetString(110352) },
                { (CanalesEnum)ConstantTable.GetValue(21484), StringTable.GetString(110361) },
                { (CanalesEnum)ConstantTable.GetValue(21488), StringTable.GetString(110370) },
                { (CanalesEnum)ConstantTable.GetValue(21492), StringTable.GetString(110379) },
                { (CanalesEnum)ConstantTable.GetValue(21496), StringTable.GetString(43626) }
            };
            // Walks enum values from a start to an inclusive end in a fixed step, naming each one
            // with a plain number. Any value between steps that is not visited gets no generated
            // name.
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21500); (int)channel <= ConstantTable.GetValue(21516); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21512)))
            {
                // The number is the channel's distance from a base value plus an offset. If the
                // base were 10 and the offset 1, channel value 12 would become "3". The number
                // grows by the same step as the enum value.
                int number = (int)channel - ConstantTable.GetValue(21504) + ConstantTable.GetValue(21508);
                _channelNames[channel] = number.ToString();
            }
            // Same walk as above, but with a text prefix before the number. String plus int
            // concatenation formats the number with its default ToString.
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21520); (int)channel <= ConstantTable.GetValue(21536); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21532)))
            {
                _channelNames[channel] = StringTable.GetString(110388) + ((int)channel - ConstantTable.GetValue(21524) + ConstantTable.GetValue(21528));
            }

            // Labels are a second naming table, independent of _channelNames. A channel can
            // therefore show different text in each, and some fixed entries reuse the same strings
            // as the names table.
            _channelLabels = new Dictionary<CanalesEnum, string>
            {
                { (CanalesEnum)ConstantTable.GetValue(21540), StringTable.GetString(110129) },
                { (CanalesEnum)ConstantTable.GetValue(21544), StringTable.GetString(110401) },
                { (CanalesEnum)ConstantTable.GetValue(21548), StringTable.GetString(110412) },
                { (CanalesEnum)ConstantTable.GetValue(21552), StringTable.GetString(43626) }
            };
            // Each label loop pairs one range with one prefix and a numbering rule. The loops run
            // in order and write through the indexer, so where two ranges overlap, the later
            // loop's label wins.
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21556); (int)channel <= ConstantTable.GetValue(21572); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21568)))
            {
                _channelLabels[channel] = StringTable.GetString(110423) + ((int)channel - ConstantTable.GetValue(21560) + ConstantTable.GetValue(21564));
            }
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21576); (int)channel <= ConstantTable.GetValue(21592); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21588)))
            {
                _channelLabels[channel] = StringTable.GetString(110436) + ((int)channel - ConstantTable.GetValue(21580) + ConstantTable.GetValue(21584));
            }
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21596); (int)channel <= ConstantTable.GetValue(21612); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21608)))
            {
                _channelLabels[channel] = StringTable.GetString(110451) + ((int)channel - ConstantTable.GetValue(21600) + ConstantTable.GetValue(21604));
            }
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21616); (int)channel <= ConstantTable.GetValue(21628); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21624)))
            {
                // This loop labels a channel with the text of its enum member name after the first
                // few characters, not with a computed number. An enum value with no named member
                // yields digits from ToString. Substring throws ArgumentOutOfRangeException if the
                // name is shorter than the cut.
                _channelLabels[channel] = StringTable.GetString(110466) + channel.ToString().Substring(ConstantTable.GetValue(21620));
            }
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21632); (int)channel <= ConstantTable.GetValue(21648); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21644)))
            {
                _channelLabels[channel] = StringTable.GetString(110473) + ((int)channel - ConstantTable.GetValue(21636) + ConstantTable.GetValue(21640));
            }
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(21652); (int)channel <= ConstantTable.GetValue(21668); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(21664)))
            {
                _channelLabels[channel] = StringTable.GetString(110488) + ((int)channel - ConstantTable.GetValue(21656) + ConstantTable.GetValue(21660));
            }

            // Layer names use Add, both here and in the loops that follow. A duplicate key throws
            // ArgumentException, which inside a static constructor surfaces as
            // TypeInitializationException on the first use of the class.
            _layerNames = new Dictionary<CapasCanalesEnum, string>
            {
                { (CapasCanalesEnum)ConstantTable.GetValue(21672), StringTable.GetString(110503) },
                { (CapasCanalesEnum)ConstantTable.GetValue(21676), StringTable.GetString(43626) },
                { (CapasCanalesEnum)ConstantTable.GetValue(21680), StringTable.GetString(110518) },
                { (CapasCanalesEnum)ConstantTable.GetValue(21684), StringTable.GetString(110531) },
                { (CapasCanalesEnum)ConstantTable.GetValue(21688), StringTable.GetString(110540) },
                { (CapasCanalesEnum)ConstantTable.GetValue(21692), StringTable.GetString(110559) },
                { (CapasCanalesEnum)ConstantTable.GetValue(21696), StringTable.GetString(110588) }
            };
            // Numbers each layer in the range the same way as the channel loops: distance from a
            // base plus an offset, prefixed by a fixed string.
            for (CapasCanalesEnum layer = (CapasCanalesEnum)ConstantTable.GetValue(21700); (int)layer <= ConstantTable.GetValue(21716); layer = (CapasCanalesEnum)((int)layer + ConstantTable.GetValue(21712)))
            {
                _layerNames.Add(layer, StringTable.GetString(110617) + ((int)layer - ConstantTable.GetValue(21704) + ConstantTable.GetValue(21708)));
            }
            for (CapasCanalesEnum layer = (CapasCanalesEnum)ConstantTable.GetValue(21720); (int)layer <= ConstantTable.GetValue(21736); layer = (CapasCanalesEnum)((int)layer + ConstantTable.GetValue(21732)))
            {
                _layerNames.Add(layer, StringTable.GetString(110632) + ((int)layer - ConstantTable.GetValue(21724) + ConstantTable.GetValue(21728)));
            }

            // The handler is static and is never removed. Every ConfigurationChanged event
            // rebuilds the effect name table for all instances.
            TextTables.ConfigurationChanged += new ConfigChangedHandler(OnConfigChanged);
        }

        /// <summary>
        /// The model argument only selects a branch. A model matching neither branch leaves the
        /// list fields null, and the loop over _visibleLayers further down would then throw
        /// NullReferenceException, so callers must pass one of the two handled models.
        /// </summary>
        public ChannelRules(ModeloMezcladorDigitalEnum model)
        {
            // Created before the model branches because the second branch adds an entry to it
            // before the shared fill loop runs.
            _layerChannelMap = new Dictionary<CapasCanalesEnum, List<CanalesEnum>>();

            // The first model branch sets counts and four independent lists. _activeChannels,
            // _channelOrder, _layers and _visibleLayers are each built separately and are not
            // derived from one another.
            if (model == ModeloMezcladorDigitalEnum.XAIR)
            {
                _mixer = (ModeloMezcladorDigitalEnum)ConstantTable.GetValue(21740);
                _inputChannelCount = ConstantTable.GetValue(21744);
                _outputChannelCount = ConstantTable.GetValue(21748);
                _auxSendCount = ConstantTable.GetValue(21752);
                _effectSlotCount = ConstantTable.GetValue(21756);
                _fxReturnCount = ConstantTable.GetValue(21760);
                _busCount = ConstantTable.GetValue(21764);

                // The starting set of active channels. It is replaceable later through
                // ActiveChannels.
                _activeChannels = new List<CanalesEnum>
                {
                    (CanalesEnum)ConstantTable.GetValue(21768), (CanalesEnum)ConstantTable.GetValue(21772), (CanalesEnum)ConstantTable.GetValue(21776), (CanalesEnum)ConstantTable.GetValue(21780),
                    (CanalesEnum)ConstantTable.GetValue(21784), (CanalesEnum)ConstantTable.GetValue(21788), (CanalesEnum)ConstantTable.GetValue(21792), (CanalesEnum)ConstantTable.GetValue(21796),
                    (CanalesEnum)ConstantTable.GetValue(21800), (CanalesEnum)ConstantTable.GetValue(21804), (CanalesEnum)ConstantTable.GetValue(21808), (CanalesEnum)ConstantTable.GetValue(21812),
                    (CanalesEnum)ConstantTable.GetValue(21816), (CanalesEnum)ConstantTable.GetValue(21820), (CanalesEnum)ConstantTable.GetValue(21824), (CanalesEnum)ConstantTable.GetValue(21828)
                };

                // This order decides the sequence of channels in every visible layer's list within
                // _layerChannelMap.
                _channelOrder = new List<CanalesEnum>
                {
                    (CanalesEnum)ConstantTable.GetValue(21832), (CanalesEnum)ConstantTable.GetValue(21836), (CanalesEnum)ConstantTable.GetValue(21840), (CanalesEnum)ConstantTable.GetValue(21844),
                    (CanalesEnum)ConstantTable.GetValue(21848), (CanalesEnum)ConstantTable.GetValue(21852), (CanalesEnum)ConstantTable.GetValue(21856), (CanalesEnum)ConstantTable.GetValue(21860),
                    (CanalesEnum)ConstantTable.GetValue(21864), (CanalesEnum)ConstantTable.GetValue(21868), (CanalesEnum)ConstantTable.GetValue(21872), (CanalesEnum)ConstantTable.GetValue(21876),
                    (CanalesEnum)ConstantTable.GetValue(21880), (CanalesEnum)ConstantTable.GetValue(21884), (CanalesEnum)ConstantTable.GetValue(21888), (CanalesEnum)ConstantTable.GetValue(21892),
                    (CanalesEnum)ConstantTable.GetValue(21896), (CanalesEnum)ConstantTable.GetValue(21900), (CanalesEnum)ConstantTable.GetValue(21904), (CanalesEnum)ConstantTable.GetValue(21908),
                    (CanalesEnum)ConstantTable.GetValue(21912), (CanalesEnum)ConstantTable.GetValue(21916)
                };

                // The full layer list for this model, returned by Layers. Membership here does not
                // affect visibility; only _visibleLayers is consulted for that.
                _layers = new List<CapasCanalesEnum>
                {
                    (CapasCanalesEnum)ConstantTable.GetValue(21920), (CapasCanalesEnum)ConstantTable.GetValue(21924), (CapasCanalesEnum)ConstantTable.GetValue(21928), (CapasCanalesEnum)ConstantTable.GetValue(21932),
                    (CapasCanalesEnum)ConstantTable.GetValue(21936), (CapasCanalesEnum)ConstantTable.GetValue(21940), (CapasCanalesEnum)ConstantTable.GetValue(21944), (CapasCanalesEnum)ConstantTable.GetValue(21948),
                    (CapasCanalesEnum)ConstantTable.GetValue(21952), (CapasCanalesEnum)ConstantTable.GetValue(21956), (CapasCanalesEnum)ConstantTable.GetValue(21960), (CapasCanalesEnum)ConstantTable.GetValue(21964),
                    (CapasCanalesEnum)ConstantTable.GetValue(21968), (CapasCanalesEnum)ConstantTable.GetValue(21972), (CapasCanalesEnum)ConstantTable.GetValue(21976)
                };

                // Only these layers receive a copy of _channelOrder in the fill loop below, and
                // IsLayerVisible checks this list first.
                _visibleLayers = new List<CapasCanalesEnum>
                {
                    (CapasCanalesEnum)ConstantTable.GetValue(21980), (CapasCanalesEnum)ConstantTable.GetValue(21984), (CapasCanalesEnum)ConstantTable.GetValue(21988), (CapasCanalesEnum)ConstantTable.GetValue(21992),
                    (CapasCanalesEnum)ConstantTable.GetValue(21996), (CapasCanalesEnum)ConstantTable.GetValue(22000), (CapasCanalesEnum)ConstantTable.GetValue(22004), (CapasCanalesEnum)ConstantTable.GetValue(22008),
                    (CapasCanalesEnum)ConstantTable.GetValue(22012), (CapasCanalesEnum)ConstantTable.GetValue(22016), (CapasCanalesEnum)ConstantTable.GetValue(22020)
                };
            }
            else if ((int)model == ConstantTable.GetValue(22024))
            {
                // The second model branch has the same structure with its own constants. It also
                // pre-seeds one layer key with a list of extra channels.
                _mixer = (ModeloMezcladorDigitalEnum)ConstantTable.GetValue(22028);
                _inputChannelCount = ConstantTable.GetValue(22032);
                _outputChannelCount = ConstantTable.GetValue(22036);
                _auxSendCount = ConstantTable.GetValue(22040);
                _effectSlotCount = ConstantTable.GetValue(22044);
                _fxReturnCount = ConstantTable.GetValue(22048);
                _busCount = ConstantTable.GetValue(22052);

                _activeChannels = new List<CanalesEnum>
                {
                    (CanalesEnum)ConstantTable.GetValue(22056), (CanalesEnum)ConstantTable.GetValue(22060), (CanalesEnum)ConstantTable.GetValue(22064), (CanalesEnum)ConstantTable.GetValue(22068),
                    (CanalesEnum)ConstantTable.GetValue(22072), (CanalesEnum)ConstantTable.GetValue(22076), (CanalesEnum)ConstantTable.GetValue(22080), (CanalesEnum)ConstantTable.GetValue(22084),
                    (CanalesEnum)ConstantTable.GetValue(22088), (CanalesEnum)ConstantTable.GetValue(22092), (CanalesEnum)ConstantTable.GetValue(22096), (CanalesEnum)ConstantTable.GetValue(22100),
                    (CanalesEnum)ConstantTable.GetValue(22104), (CanalesEnum)ConstantTable.GetValue(22108), (CanalesEnum)ConstantTable.GetValue(22112), (CanalesEnum)ConstantTable.GetValue(22116),
                    (CanalesEnum)ConstantTable.GetValue(22120), (CanalesEnum)ConstantTable.GetValue(22124), (CanalesEnum)ConstantTable.GetValue(22128), (CanalesEnum)ConstantTable.GetValue(22132),
                    (CanalesEnum)ConstantTable.GetValue(22136), (CanalesEnum)ConstantTable.GetValue(22140), (CanalesEnum)ConstantTable.GetValue(22144), (CanalesEnum)ConstantTable.GetValue(22148),
                    (CanalesEnum)ConstantTable.GetValue(22152), (CanalesEnum)ConstantTable.GetValue(22156), (CanalesEnum)ConstantTable.GetValue(22160), (CanalesEnum)ConstantTable.GetValue(22164),
                    (CanalesEnum)ConstantTable.GetValue(22168), (CanalesEnum)ConstantTable.GetValue(22172), (CanalesEnum)ConstantTable.GetValue(22176), (CanalesEnum)ConstantTable.GetValue(22180),
                    (CanalesEnum)ConstantTable.GetValue(22184), (CanalesEnum)ConstantTable.GetValue(22188), (CanalesEnum)ConstantTable.GetValue(22192), (CanalesEnum)ConstantTable.GetValue(22196),
                    (CanalesEnum)ConstantTable.GetValue(22200), (CanalesEnum)ConstantTable.GetValue(22204), (CanalesEnum)ConstantTable.GetValue(22208), (CanalesEnum)ConstantTable.GetValue(22212)
                };

                _channelOrder = new List<CanalesEnum>
                {
                    (CanalesEnum)ConstantTable.GetValue(22216), (CanalesEnum)ConstantTable.GetValue(22220), (CanalesEnum)ConstantTable.GetValue(22224), (CanalesEnum)ConstantTable.GetValue(22228),
                    (CanalesEnum)ConstantTable.GetValue(22232), (CanalesEnum)ConstantTable.GetValue(22236), (CanalesEnum)ConstantTable.GetValue(22240), (CanalesEnum)ConstantTable.GetValue(22244),
                    (CanalesEnum)ConstantTable.GetValue(22248), (CanalesEnum)ConstantTable.GetValue(22252), (CanalesEnum)ConstantTable.GetValue(22256), (CanalesEnum)ConstantTable.GetValue(22260),
                    (CanalesEnum)ConstantTable.GetValue(22264), (CanalesEnum)ConstantTable.GetValue(22268), (CanalesEnum)ConstantTable.GetValue(22272), (CanalesEnum)ConstantTable.GetValue(22276),
                    (CanalesEnum)ConstantTable.GetValue(22280), (CanalesEnum)ConstantTable.GetValue(22284), (CanalesEnum)ConstantTable.GetValue(22288), (CanalesEnum)ConstantTable.GetValue(22292),
                    (CanalesEnum)ConstantTable.GetValue(22296), (CanalesEnum)ConstantTable.GetValue(22300), (CanalesEnum)ConstantTable.GetValue(22304), (CanalesEnum)ConstantTable.GetValue(22308),
                    (CanalesEnum)ConstantTable.GetValue(22312), (CanalesEnum)ConstantTable.GetValue(22316), (CanalesEnum)ConstantTable.GetValue(22320), (CanalesEnum)ConstantTable.GetValue(22324),
                    (CanalesEnum)ConstantTable.GetValue(22328), (CanalesEnum)ConstantTable.GetValue(22332), (CanalesEnum)ConstantTable.GetValue(22336), (CanalesEnum)ConstantTable.GetValue(22340),
                    (CanalesEnum)ConstantTable.GetValue(22344), (CanalesEnum)ConstantTable.GetValue(22348), (CanalesEnum)ConstantTable.GetValue(22352), (CanalesEnum)ConstantTable.GetValue(22356),
                    (CanalesEnum)ConstantTable.GetValue(22360), (CanalesEnum)ConstantTable.GetValue(22364), (CanalesEnum)ConstantTable.GetValue(22368), (CanalesEnum)ConstantTable.GetValue(22372),
                    (CanalesEnum)ConstantTable.GetValue(22376), (CanalesEnum)ConstantTable.GetValue(22380), (CanalesEnum)ConstantTable.GetValue(22384), (CanalesEnum)ConstantTable.GetValue(22388),
                    (CanalesEnum)ConstantTable.GetValue(22392), (CanalesEnum)ConstantTable.GetValue(22396), (CanalesEnum)ConstantTable.GetValue(22400), (CanalesEnum)ConstantTable.GetValue(22404),
                    (CanalesEnum)ConstantTable.GetValue(22408)
                };

                _layers = new List<CapasCanalesEnum>
                {
                    (CapasCanalesEnum)ConstantTable.GetValue(22412), (CapasCanalesEnum)ConstantTable.GetValue(22416), (CapasCanalesEnum)ConstantTable.GetValue(22420), (CapasCanalesEnum)ConstantTable.GetValue(22424),
                    (CapasCanalesEnum)ConstantTable.GetValue(22428), (CapasCanalesEnum)ConstantTable.GetValue(22432), (CapasCanalesEnum)ConstantTable.GetValue(22436), (CapasCanalesEnum)ConstantTable.GetValue(22440),
                    (CapasCanalesEnum)ConstantTable.GetValue(22444), (CapasCanalesEnum)ConstantTable.GetValue(22448), (CapasCanalesEnum)ConstantTable.GetValue(22452), (CapasCanalesEnum)ConstantTable.GetValue(22456),
                    (CapasCanalesEnum)ConstantTable.GetValue(22460), (CapasCanalesEnum)ConstantTable.GetValue(22464), (CapasCanalesEnum)ConstantTable.GetValue(22468), (CapasCanalesEnum)ConstantTable.GetValue(22472),
                    (CapasCanalesEnum)ConstantTable.GetValue(22476), (CapasCanalesEnum)ConstantTable.GetValue(22480), (CapasCanalesEnum)ConstantTable.GetValue(22484), (CapasCanalesEnum)ConstantTable.GetValue(22488),
                    (CapasCanalesEnum)ConstantTable.GetValue(22492), (CapasCanalesEnum)ConstantTable.GetValue(22496), (CapasCanalesEnum)ConstantTable.GetValue(22500)
                };

                _visibleLayers = new List<CapasCanalesEnum>
                {
                    (CapasCanalesEnum)ConstantTable.GetValue(22504), (CapasCanalesEnum)ConstantTable.GetValue(22508), (CapasCanalesEnum)ConstantTable.GetValue(22512), (CapasCanalesEnum)ConstantTable.GetValue(22516),
                    (CapasCanalesEnum)ConstantTable.GetValue(22520), (CapasCanalesEnum)ConstantTable.GetValue(22524), (CapasCanalesEnum)ConstantTable.GetValue(22528), (CapasCanalesEnum)ConstantTable.GetValue(22532),
                    (CapasCanalesEnum)ConstantTable.GetValue(22536), (CapasCanalesEnum)ConstantTable.GetValue(22540), (CapasCanalesEnum)ConstantTable.GetValue(22544), (CapasCanalesEnum)ConstantTable.GetValue(22548),
                    (CapasCanalesEnum)ConstantTable.GetValue(22552), (CapasCanalesEnum)ConstantTable.GetValue(22556), (CapasCanalesEnum)ConstantTable.GetValue(22560), (CapasCanalesEnum)ConstantTable.GetValue(22564),
                    (CapasCanalesEnum)ConstantTable.GetValue(22568), (CapasCanalesEnum)ConstantTable.GetValue(22572)
                };

                // Collects a contiguous stepped range of channels for one layer before the shared
                // fill loop runs.
                List<CanalesEnum> extraChannels = new List<CanalesEnum>();
                for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(22576); (int)channel <= ConstantTable.GetValue(22584); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(22580)))
                {
                    extraChannels.Add(channel);
                }
                // If this key is also in _visibleLayers, the fill loop finds it already present
                // and appends _channelOrder after these extra channels, instead of creating a
                // fresh list.
                _layerChannelMap.Add((CapasCanalesEnum)ConstantTable.GetValue(22588), extraChannels);
            }

            // Gives each visible layer the whole _channelOrder in order. A layer listed twice in
            // _visibleLayers gets the channel order appended twice.
            foreach (CapasCanalesEnum layer in _visibleLayers)
            {
                foreach (CanalesEnum channel in _channelOrder)
                {
                    // Creates the list on first sight of a layer, so pre-seeded keys keep their
                    // existing entries and new ones start empty.
                    if (!_layerChannelMap.ContainsKey(layer))
                    {
                        _layerChannelMap.Add(layer, new List<CanalesEnum>());
                    }
                    _layerChannelMap[layer].Add(channel);
                }
            }

            // The effect layer's channel list. Its length follows _fxReturnCount, so a model with
            // zero returns may produce an empty list, depending on the bound constants.
            List<CanalesEnum> effectChannels = new List<CanalesEnum>();
            // The inclusive end is a constant plus _fxReturnCount minus a constant, so each extra
            // effect return extends the walk by one more value.
            for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(22592); (int)channel <= ConstantTable.GetValue(22600) + _fxReturnCount - ConstantTable.GetValue(22604); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(22596)))
            {
                effectChannels.Add(channel);
            }
            // Dictionary.Add throws ArgumentException if this layer key was already added by the
            // visible-layer loop, so the effect layer key must not appear in _visibleLayers.
            _layerChannelMap.Add((CapasCanalesEnum)ConstantTable.GetValue(22608), effectChannels);

            // A second per-model pass, which branches on _mixer as assigned above rather than on
            // the constructor argument.
            if (_mixer == ModeloMezcladorDigitalEnum.XAIR)
            {
                // Starts as a copy of the effect channels and then appends another range. Because
                // it is a separate List, changing either map entry later leaves the other
                // untouched.
                List<CanalesEnum> mainChannels = new List<CanalesEnum>(effectChannels);
                for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(22612); (int)channel <= ConstantTable.GetValue(22620); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(22616)))
                {
                    mainChannels.Add(channel);
                }
                _layerChannelMap.Add((CapasCanalesEnum)ConstantTable.GetValue(22624), mainChannels);
            }
            else if ((int)_mixer == ConstantTable.GetValue(22628))
            {
                // Same as the other branch, with this model's own range and target layer key.
                List<CanalesEnum> mainChannels = new List<CanalesEnum>(effectChannels);
                for (CanalesEnum channel = (CanalesEnum)ConstantTable.GetValue(22632); (int)channel <= ConstantTable.GetValue(22640); channel = (CanalesEnum)((int)channel + ConstantTable.GetValue(22636)))
                {
                    mainChannels.Add(channel);
                }
                _layerChannelMap.Add((CapasCanalesEnum)ConstantTable.GetValue(22644), mainChannels);
            }
        }

        public ModeloMezcladorDigitalEnum MixerModel
        {
            get { return _mixer; }
        }

        public int InputChannelCount
        {
            get { return _inputChannelCount; }
        }

        public int OutputChannelCount
        {
            get { return _outputChannelCount; }
        }

        public int AuxSendCount
        {
            get { return _auxSendCount; }
        }

        public int EffectSlotCount
        {
            get { return _effectSlotCount; }
        }

        public int FxReturnCount
        {
            get { return _fxReturnCount; }
        }

        public int BusCount
        {
            get { return _busCount; }
        }

        /// <summary>
        /// Returns the stored list itself, so callers that modify it change this instance's state.
        /// </summary>
        public List<CapasCanalesEnum> Layers
        {
            get { return _layers; }
        }

        /// <summary>
        /// The setter only swaps the list used by IsLayerVisible and its callers. LayerChannelMap
        /// keeps the channels built from the old list.
        /// </summary>
        public List<CapasCanalesEnum> VisibleLayers
        {
            get { return _visibleLayers; }
            set { _visibleLayers = value; }
        }

        /// <summary>
        /// The live map built in the constructor. Both the dictionary and its lists can be modified
        /// by callers.
        /// </summary>
        public Dictionary<CapasCanalesEnum, List<CanalesEnum>> LayerChannelMap
        {
            get { return _layerChannelMap; }
        }

        public List<CanalesEnum> ChannelOrder
        {
            get { return _channelOrder; }
        }

        /// <summary>
        /// A shared static table. Writing to it through this getter affects every instance and
        /// every later lookup.
        /// </summary>
        public static Dictionary<CanalesEnum, string> ChannelNames
        {
            get { return _channelNames; }
        }

        /// <summary>
        /// The setter replaces the label table for the whole process, not just for one instance.
        /// </summary>
        public static Dictionary<CanalesEnum, string> ChannelLabels
        {
            get { return _channelLabels; }
            set { _channelLabels = value; }
        }

        public static Dictionary<CapasCanalesEnum, string> LayerNames
        {
            get { return _layerNames; }
        }

        /// <summary>
        /// Returns null until the first ConfigurationChanged event has run OnConfigChanged.
        /// </summary>
        public static Dictionary<CapasEfectosEnum, string> EffectNames
        {
            get { return _effectNames; }
        }

        /// <summary>
        /// The setter stores the caller's list reference as is, with no copy or validation.
        /// </summary>
        public List<CanalesEnum> ActiveChannels
        {
            get { return _activeChannels; }
            set { _activeChannels = value; }
        }

        /// <summary>
        /// Builds a fresh dictionary and assigns it in one step. Readers therefore see either the
        /// old table or the complete new one, never a half-filled table.
        /// </summary>
        private static void OnConfigChanged(object sender, ConfigChangedEventArgs e)
        {
            // Two entries come from VirtualControllerMap.Tables.Textos and the rest from
            // StringTable. This is why the table is rebuilt on a configuration change instead of
            // being filled once in the static constructor.
            Dictionary<CapasEfectosEnum, string> effectNames = new Dictionary<CapasEfectosEnum, string>
            {
                { (CapasEfectosEnum)ConstantTable.GetValue(20788), StringTable.GetString(110065) },
                { (CapasEfectosEnum)ConstantTable.GetValue(20792), StringTable.GetString(110074) },
                { (CapasEfectosEnum)ConstantTable.GetValue(20796), VirtualControllerMap.Tables.Textos[ConstantTable.GetValue(20800)] },
                { (CapasEfectosEnum)ConstantTable.GetValue(20804), VirtualControllerMap.Tables.Textos[ConstantTable.GetValue(20808)] },
                { (CapasEfectosEnum)ConstantTable.GetValue(20812), StringTable.GetString(32018) },
                { (CapasEfectosEnum)ConstantTable.GetValue(20816), StringTable.GetString(110083) },
                { (CapasEfectosEnum)ConstantTable.GetValue(20820), StringTable.GetString(110098) }
            };
            _effectNames = effectNames;
        }

        /// <summary>
        /// A static check that needs no instance. It tests the channel against three groups of
        /// ranges in order, and the first group that matches decides the result.
        /// </summary>
        public static bool IsChannelAvailable(ModeloMezcladorDigitalEnum model, CanalesEnum channel)
        {
            // The default answer for channels outside every listed range.
            bool result = ConstantTable.GetValue(20824) != 0;
            if (((int)channel >= ConstantTable.GetValue(20828) && (int)channel <= ConstantTable.GetValue(20832))
                || ((int)channel >= ConstantTable.GetValue(20836) && (int)channel <= ConstantTable.GetValue(20840))
                || ((int)channel >= ConstantTable.GetValue(20844) && (int)channel <= ConstantTable.GetValue(20848))
                || ((int)channel >= ConstantTable.GetValue(20852) && (int)channel <= ConstantTable.GetValue(20856))
                || (int)channel == ConstantTable.GetValue(20860))
            {
                // Channels in this group get a fixed answer regardless of model.
                result = ConstantTable.GetValue(20864) != 0;
            }
            else if (((int)channel >= ConstantTable.GetValue(20868) && (int)channel <= ConstantTable.GetValue(20872))
                || ((int)channel >= ConstantTable.GetValue(20876) && (int)channel <= ConstantTable.GetValue(20880))
                || ((int)channel >= ConstantTable.GetValue(20884) && (int)channel <= ConstantTable.GetValue(20888))
                || ((int)channel >= ConstantTable.GetValue(20892) && (int)channel <= ConstantTable.GetValue(20896))
                || ((int)channel >= ConstantTable.GetValue(20900) && (int)channel <= ConstantTable.GetValue(20904))
                || (int)channel == ConstantTable.GetValue(20908)
                || ((int)channel >= ConstantTable.GetValue(20912) && (int)channel <= ConstantTable.GetValue(20916)))
            {
                // Channels in this group are available only when the model equals one particular
                // value.
                result = (int)model == ConstantTable.GetValue(20920);
            }
            else if ((int)channel == ConstantTable.GetValue(20924)
                || ((int)channel >= ConstantTable.GetValue(20928) && (int)channel <= ConstantTable.GetValue(20932)))
            {
                // This group is tied to a different model value than the previous group.
                result = (int)model == ConstantTable.GetValue(20936);
            }

            return result;
        }

        /// <summary>
        /// A layer listed in _visibleLayers short-circuits to a fixed answer. Otherwise the answer
        /// comes from a range test on the layer's numeric value.
        /// </summary>
        public bool IsLayerVisible(CapasCanalesEnum layer)
        {
            if (!_visibleLayers.Contains(layer))
            {
                if ((int)layer >= ConstantTable.GetValue(20940))
                {
                    // The upper-bound test becomes 0 or 1 and is compared with a constant, so that
                    // constant decides whether a layer inside or beyond the bound passes. Values
                    // below the lower bound fall to the fixed answer after this block.
                    return ((int)layer > ConstantTable.GetValue(20944) ? 1 : 0) == ConstantTable.GetValue(20948);
                }
                return ConstantTable.GetValue(20952) != 0;
            }
            return ConstantTable.GetValue(20956) != 0;
        }

        /// <summary>
        /// An exact match on a single layer value, with no visibility check. ResolveChannel tests
        /// this before the group checks.
        /// </summary>
        public bool IsFirstLayer(CapasCanalesEnum layer)
        {
            return (int)layer == ConstantTable.GetValue(20960);
        }

        public bool IsSecondLayer(CapasCanalesEnum layer)
        {
            return (int)layer == ConstantTable.GetValue(20964);
        }

        /// <summary>
        /// Only layers that pass IsLayerVisible reach the range test. Changing VisibleLayers can
        /// therefore change this result for the same layer.
        /// </summary>
        public bool IsThirdLayerGroup(CapasCanalesEnum layer)
        {
            if (IsLayerVisible(layer))
            {
                if ((int)layer >= ConstantTable.GetValue(20968))
                {
                    return ((int)layer > ConstantTable.GetValue(20972) ? 1 : 0) == ConstantTable.GetValue(20976);
                }
            }
            return ConstantTable.GetValue(20980) != 0;
        }

        /// <summary>
        /// Same shape as IsThirdLayerGroup, using its own bounds and also gated by IsLayerVisible.
        /// </summary>
        public bool IsFourthLayerGroup(CapasCanalesEnum layer)
        {
            if (IsLayerVisible(layer))
            {
                if ((int)layer >= ConstantTable.GetValue(20984))
                {
                    return ((int)layer > ConstantTable.GetValue(20988) ? 1 : 0) == ConstantTable.GetValue(20992);
                }
            }
            return ConstantTable.GetValue(20996) != 0;
        }

        /// <summary>
        /// Same shape again. IsLayerChannelPairValid relies on it when judging Master.
        /// </summary>
        public bool IsFifthLayerGroup(CapasCanalesEnum layer)
        {
            if (IsLayerVisible(layer))
            {
                if ((int)layer >= ConstantTable.GetValue(21000))
                {
                    return ((int)layer > ConstantTable.GetValue(21004) ? 1 : 0) == ConstantTable.GetValue(21008);
                }
            }
            return ConstantTable.GetValue(21012) != 0;
        }

        /// <summary>
        /// One layer value gets a fixed answer and a second value matches by equality. Any other
        /// layer returns false.
        /// </summary>
        public bool IsSpecialLayerA(CapasCanalesEnum layer)
        {
            if ((int)layer != ConstantTable.GetValue(21016))
            {
                return (int)layer == ConstantTable.GetValue(21020);
            }
            return ConstantTable.GetValue(21024) != 0;
        }

        /// <summary>
        /// Same shape as IsSpecialLayerA, with its own two values.
        /// </summary>
        public bool IsSpecialLayerB(CapasCanalesEnum layer)
        {
            if ((int)layer != ConstantTable.GetValue(21028))
            {
                return (int)layer == ConstantTable.GetValue(21032);
            }
            return ConstantTable.GetValue(21036) != 0;
        }

        /// <summary>
        /// A lower bound first, then an upper-bound test compared with a constant. Values below the
        /// lower bound get a fixed answer.
        /// </summary>
        public bool IsChannelInFirstRange(CanalesEnum channel)
        {
            if ((int)channel >= ConstantTable.GetValue(21040))
            {
                return ((int)channel > ConstantTable.GetValue(21044) ? 1 : 0) == ConstantTable.GetValue(21048);
            }
            return ConstantTable.GetValue(21052) != 0;
        }

        /// <summary>
        /// Channels inside the first range get a fixed answer. Others are judged by equality with
        /// one value, compared with a constant.
        /// </summary>
        public bool IsChannelSpecial(CanalesEnum channel)
        {
            if (!IsChannelInFirstRange(channel))
            {
                return ((int)channel == ConstantTable.GetValue(21056) ? 1 : 0) == ConstantTable.GetValue(21060);
            }
            return ConstantTable.GetValue(21064) != 0;
        }

        /// <summary>
        /// default(CapasCanalesEnum) is the enum's zero value and is handled separately from real
        /// layers. Master is judged by layer group, and every other channel gets a fixed
        /// answer.
        /// </summary>
        public bool IsLayerChannelPairValid(CapasCanalesEnum layer, CanalesEnum channel)
        {
            if (layer != default(CapasCanalesEnum))
            {
                if (channel == CanalesEnum.Master)
                {
                    // The second layer is not tested against the group at all and falls through to
                    // the fixed answer shared by every non-Master channel.
                    if (!IsSecondLayer(layer))
                    {
                        return (IsFifthLayerGroup(layer) ? 1 : 0) == ConstantTable.GetValue(21068);
                    }
                }
                return ConstantTable.GetValue(21072) != 0;
            }
            return ConstantTable.GetValue(21076) != 0;
        }

        /// <summary>
        /// A model outside both branches keeps the initial fixed result. In each branch, a
        /// non-default layer or a channel below the threshold gets a fixed answer, and only the
        /// default layer with a higher channel is judged by the upper-bound test.
        /// </summary>
        public bool CanRouteLeft(CapasCanalesEnum layer, CanalesEnum channel)
        {
            bool result = ConstantTable.GetValue(21136) != 0;
            if (_mixer == ModeloMezcladorDigitalEnum.XAIR)
            {
                // The condition mixes the layer and the channel: the channel range test applies
                // only when the layer is default(CapasCanalesEnum) and the channel is at or above
                // the threshold.
                result = (layer != default(CapasCanalesEnum) || (int)channel < ConstantTable.GetValue(21140))
                    ? ConstantTable.GetValue(21152) != 0
                    : ((int)channel > ConstantTable.GetValue(21144) ? 1 : 0) == ConstantTable.GetValue(21148);
            }
            else if ((int)_mixer == ConstantTable.GetValue(21156))
            {
                result = (layer != default(CapasCanalesEnum) || (int)channel < ConstantTable.GetValue(21160))
                    ? ConstantTable.GetValue(21172) != 0
                    : ((int)channel > ConstantTable.GetValue(21164) ? 1 : 0) == ConstantTable.GetValue(21168);
            }
            return result;
        }

        /// <summary>
        /// Mirrors CanRouteLeft with its own set of constants, so the two directions can disagree
        /// for the same layer and channel.
        /// </summary>
        public bool CanRouteRight(CapasCanalesEnum layer, CanalesEnum channel)
        {
            bool result = ConstantTable.GetValue(21176) != 0;
            if (_mixer == ModeloMezcladorDigitalEnum.XAIR)
            {
                result = (layer != default(CapasCanalesEnum) || (int)channel < ConstantTable.GetValue(21180))
                    ? ConstantTable.GetValue(21192) != 0
                    : ((int)channel > ConstantTable.GetValue(21184) ? 1 : 0) == ConstantTable.GetValue(21188);
            }
            else if ((int)_mixer == ConstantTable.GetValue(21196))
            {
                result = (layer != default(CapasCanalesEnum) || (int)channel < ConstantTable.GetValue(21200))
                    ? ConstantTable.GetValue(21212) != 0
                    : ((int)channel > ConstantTable.GetValue(21204) ? 1 : 0) == ConstantTable.GetValue(21208);
            }
            return result;
        }

        /// <summary>
        /// A two-sided range test: values below the lower bound get a fixed answer, and values at
        /// or above it are decided by the upper-bound comparison.
        /// </summary>
        public bool IsChannelBus(CanalesEnum channel)
        {
            if ((int)channel >= ConstantTable.GetValue(21216))
            {
                return ((int)channel > ConstantTable.GetValue(21220) ? 1 : 0) == ConstantTable.GetValue(21224);
            }
            return ConstantTable.GetValue(21228) != 0;
        }

        /// <summary>
        /// Splits a single channel value into a ChannelSetting pair of layer and channel.
        /// ResolveChannel performs the reverse step for Master.
        /// </summary>
        public static ChannelSetting CreateChannelMapping(CanalesEnum channel)
        {
            ChannelSetting setting = null;
            // This one channel value returns null instead of a setting, so callers must handle
            // null.
            if ((int)channel != ConstantTable.GetValue(21232))
            {
                setting = new ChannelSetting();
                // Master and the first range keep their channel and carry no layer.
                if (channel == CanalesEnum.Master || ((int)channel >= ConstantTable.GetValue(21236) && (int)channel <= ConstantTable.GetValue(21240)))
                {
                    setting.ChannelLayer = null;
                    setting.Channel = channel;
                }
                else if ((int)channel >= ConstantTable.GetValue(21244) && (int)channel <= ConstantTable.GetValue(21248))
                {
                    // Channels in this range keep their own value and get one fixed layer.
                    setting.ChannelLayer = (CapasCanalesEnum)ConstantTable.GetValue(21252);
                    setting.Channel = channel;
                }
                else if ((int)channel >= ConstantTable.GetValue(21256) && (int)channel <= ConstantTable.GetValue(21260))
                {
                    // Here the channel's offset into the range picks the layer, and the channel
                    // becomes a fixed value. If the range started at 40 and the layer base were 5,
                    // channel 42 would give layer 7.
                    setting.ChannelLayer = (CapasCanalesEnum)(ConstantTable.GetValue(21264) + ((int)channel - ConstantTable.GetValue(21268)));
                    setting.Channel = (CanalesEnum)ConstantTable.GetValue(21272);
                }
                else if ((int)channel == ConstantTable.GetValue(21276))
                {
                    // Two single values each map to their own fixed layer and channel pair.
                    setting.ChannelLayer = (CapasCanalesEnum)ConstantTable.GetValue(21280);
                    setting.Channel = (CanalesEnum)ConstantTable.GetValue(21284);
                }
                else if ((int)channel == ConstantTable.GetValue(21288))
                {
                    setting.ChannelLayer = (CapasCanalesEnum)ConstantTable.GetValue(21292);
                    setting.Channel = (CanalesEnum)ConstantTable.GetValue(21296);
                }
                else if ((int)channel >= ConstantTable.GetValue(21300) && (int)channel <= ConstantTable.GetValue(21304))
                {
                    // Same offset mapping as above, into a different layer base and fixed channel.
                    setting.ChannelLayer = (CapasCanalesEnum)(ConstantTable.GetValue(21308) + ((int)channel - ConstantTable.GetValue(21312)));
                    setting.Channel = (CanalesEnum)ConstantTable.GetValue(21316);
                }
                else if ((int)channel >= ConstantTable.GetValue(21320) && (int)channel <= ConstantTable.GetValue(21324))
                {
                    // A channel that matches no branch still returns a new ChannelSetting, but
                    // none of its properties are set here.
                    setting.ChannelLayer = (CapasCanalesEnum)(ConstantTable.GetValue(21328) + ((int)channel - ConstantTable.GetValue(21332)));
                    setting.Channel = (CanalesEnum)ConstantTable.GetValue(21336);
                }
            }
            return setting;
        }

        /// <summary>
        /// Converts by member name, not by number. A name missing from the target enum makes
        /// Enum.Parse throw ArgumentException. An unnamed value's digit string parses as that same
        /// number.
        /// </summary>
        public static CanalesXAIREnum ToXairChannel(CanalesEnum channel)
        {
            return (CanalesXAIREnum)Enum.Parse(typeof(CanalesXAIREnum), channel.ToString());
        }

        /// <summary>
        /// The same name-based conversion, into the other model's channel enum.
        /// </summary>
        public static CanalesX32Enum ToX32Channel(CanalesEnum channel)
        {
            return (CanalesX32Enum)Enum.Parse(typeof(CanalesX32Enum), channel.ToString());
        }

        /// <summary>
        /// Returns the numeric value of the same-named member in the model's own enum, which can
        /// differ from the generic enum's value. A model outside both branches gets a fixed
        /// constant.
        /// </summary>
        public int GetChannelNumber(CanalesEnum channel)
        {
            if (_mixer == ModeloMezcladorDigitalEnum.XAIR)
            {
                return (int)ToXairChannel(channel);
            }
            if ((int)_mixer == ConstantTable.GetValue(21340))
            {
                return (int)ToX32Channel(channel);
            }
            return ConstantTable.GetValue(21344);
        }

        /// <summary>
        /// Name-based conversion with the same Enum.Parse rules as ToXairChannel.
        /// </summary>
        public static CapasCanalesXAIREnum ToXairLayer(CapasCanalesEnum layer)
        {
            return (CapasCanalesXAIREnum)Enum.Parse(typeof(CapasCanalesXAIREnum), layer.ToString());
        }

        /// <summary>
        /// The reverse conversion, so FromXairLayer(ToXairLayer(x)) returns x only when the names
        /// match in both enums.
        /// </summary>
        public static CapasCanalesEnum FromXairLayer(CapasCanalesXAIREnum layer)
        {
            return (CapasCanalesEnum)Enum.Parse(typeof(CapasCanalesEnum), layer.ToString());
        }

        /// <summary>
        /// Only this one model goes through name conversion. Every other model returns the generic
        /// enum's own numeric value.
        /// </summary>
        public int GetLayerNumber(CapasCanalesEnum layer)
        {
            if (_mixer == ModeloMezcladorDigitalEnum.XAIR)
            {
                return (int)ToXairLayer(layer);
            }
            return (int)layer;
        }

        /// <summary>
        /// This reverses CreateChannelMapping. Only Master combined with a layer is
        /// rewritten. A null layer, any other channel, or a layer that matches no group comes back
        /// unchanged.
        /// </summary>
        public CanalesEnum ResolveChannel(CapasCanalesEnum? layer, CanalesEnum channel)
        {
            // Starts from the input, so every case the checks below do not rewrite returns the
            // channel unchanged.
            CanalesEnum result = channel;

            if (channel == CanalesEnum.Master && layer.HasValue)
            {
                // The order of checks matters. The exact matches come first, so a layer that also
                // falls inside a group range is resolved by its exact match.
                if (IsFirstLayer(layer.Value))
                {
                    result = (CanalesEnum)ConstantTable.GetValue(21348);
                }
                else if (IsSecondLayer(layer.Value))
                {
                    result = (CanalesEnum)ConstantTable.GetValue(21352);
                }
                else if (IsThirdLayerGroup(layer.Value))
                {
                    // Maps the layer's offset within its group onto a channel range. If the group
                    // started at 20 and the channel base were 60, layer 23 would give channel 63.
                    result = (CanalesEnum)(ConstantTable.GetValue(21356) + ((int)layer.Value - ConstantTable.GetValue(21360)));
                }
                else if (IsFourthLayerGroup(layer.Value))
                {
                    // The same offset mapping, from this group's own start onto its own channel
                    // base.
                    result = (CanalesEnum)(ConstantTable.GetValue(21364) + ((int)layer.Value - ConstantTable.GetValue(21368)));
                }
                else if (IsFifthLayerGroup(layer.Value))
                {
                    // This is the last group tried. A layer that matches none of the checks leaves
                    // Master unchanged.
                    result = (CanalesEnum)(ConstantTable.GetValue(21372) + ((int)layer.Value - ConstantTable.GetValue(21376)));
                }
            }

            return result;
        }
    }
}
