/*
 * Writes per-key text and key-state codes to the controller sheets among the configuration's
 * sources, following the routes bound to the current channel layer. SyncChannels picks handlers
 * through a cached filter and keeps one running route index, canalNota, across all sheets in list
 * order, so each key lines up with one entry of the layer's route list. When output is active it
 * writes a channel name and a destination name for every key of each LCD sheet; otherwise it
 * writes values looked up by formatted key, or does nothing when cleanup is skipped. It then
 * clears the sheets' dirty flags and calls RefreshKeyColours, which repeats the same walk to queue
 * a state code per key on sustained sheets. RaiseChanged notifies a single subscriber.
 */
using ControladorVirtual = EvbeRo.ControladorVirtual;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Holders
{
    internal partial class ChannelSync
    {
        /// <summary>
        /// omitirLimpieza is passed on to RefreshKeyColours; with output inactive and the flag set,
        /// neither method writes any key text or state.
        /// </summary>
        private void SyncChannels(bool omitirLimpieza = false)
        {
            var esActivoSonido = IsOutputActive();

            // The filter delegate is built on the first call and kept in SyncCache, so later calls
            // reuse it; the list is materialised once so that the reset, write and dirty-clearing
            // passes all see the same sheets.
            var listaMoldes = configuration.Sources.OfType<ControlHandler>().Where(SyncCache.IsNoteOnMessage ?? (SyncCache.IsNoteOnMessage = SyncCache.Empty.IsNoteOnType)).ToList();

            // The single '|' evaluates both operands, and the primary-text reset runs when output
            // is active or when the flag matches the pooled value.
            if (((omitirLimpieza ? 1 : 0) == ConstantPool.Get(27088)) | esActivoSonido)
            {
                foreach (var elementoMolde in listaMoldes)
                {
                    var hoja = elementoMolde as Sheet;
                    if (hoja != null && hoja.Settings.LCDs)
                    {
                        hoja.ResetPrimaryText(ConstantPool.Get(27092) != 0);
                    }
                }
            }

            // Routes for the current layer, indexed by the global key position; a key at or past
            // its end has no route.
            var listaRutas = channelBindings[channelLayer];

            List<ChannelRoute> listaRutasUsar;
            if (UsesAlternateLayer())
            {
                listaRutasUsar = channelBindings[(ControladorVirtual.CapasCanalesEnum)ConstantPool.Get(27096)];
            }
            else
            {
                listaRutasUsar = listaRutas;
            }

            if (esActivoSonido)
            {
                // canalNota starts at firstControlIndex and keeps growing across sheets rather
                // than restarting per sheet.
                var canalNota = firstControlIndex;

                var capaVisible = channelRules.IsLayerVisible(channelLayer);

                // numeroBloque counts every sheet in listaMoldes, including those without LCDs, so
                // it can be compared with listaMoldes.Count below.
                var numeroBloque = ConstantPool.Get(27100);

                foreach (var elementoMolde in listaMoldes)
                {
                    // A direct cast, so a source whose Settings is not MidiControllerSettings
                    // throws InvalidCastException here.
                    var cantidadTeclasPorBloque = ((MidiControllerSettings)elementoMolde.Settings).NumeroFaders;

                    var hoja = elementoMolde as Sheet;

                    if (hoja != null && hoja.Settings.LCDs)
                    {
                        for (int indiceTecla = ConstantPool.Get(27104); indiceTecla < cantidadTeclasPorBloque; indiceTecla += ConstantPool.Get(27220))
                        {
                            string textoCanal = "";
                            string textoDestino = "";

                            // When the layer is visible and this key is at the pooled position
                            // within its sheet, the flag is true only for the sheet at the pooled
                            // position in the list; in every other case a pooled constant decides
                            // it.
                            bool esUltimaTecla = (!capaVisible || indiceTecla != cantidadTeclasPorBloque - ConstantPool.Get(27108))
                                ? ConstantPool.Get(27116) != 0
                                : numeroBloque == listaMoldes.Count - ConstantPool.Get(27112);

                            // The non-short-circuit '|' admits the extra key even past the end of
                            // listaRutas; that key reads layerBindings instead of indexing the
                            // list, so no out-of-range access occurs.
                            if (canalNota < listaRutas.Count | esUltimaTecla)
                            {
                                ChannelRoute ruta;

                                if (esUltimaTecla)
                                {
                                    ruta = layerBindings[channelLayer];
                                }
                                else
                                {
                                    ruta = listaRutas[canalNota];
                                }

                                if (ruta == null)
                                {
                                    textoCanal = String.Empty;

                                    textoDestino = String.Empty;
                                }
                                else
                                {
                                    ControladorVirtual.CanalesEnum canalMapeado = (ControladorVirtual.CanalesEnum)ruta.NoteOn.Channel;

                                    ControladorVirtual.CapasCanalesEnum capaCanal = ruta.NoteOn.Layer;

                                    ChannelRoute rutaDestino = null;

                                    // A destination is taken only when the layer is not the pooled
                                    // one, the channel falls in the pooled range and the index is
                                    // within the chosen list; channel 0 falls back to the route
                                    // itself.
                                    if ((int)capaCanal != ConstantPool.Get(27120) && (int)canalMapeado >= ConstantPool.Get(27124) && (int)canalMapeado <= ConstantPool.Get(27128) && canalNota < listaRutasUsar.Count)
                                    {
                                        // The destination comes from the alternate route list at
                                        // the same index as the key; a key past its end, such as
                                        // the extra route's, gets none. When no alternate layer is
                                        // used both names refer to the same list.
                                        rutaDestino = listaRutasUsar[canalNota];
                                    }
                                    else if (canalMapeado == 0)
                                    {
                                        rutaDestino = ruta;
                                    }

                                    // Name precedence runs from the slot's own label, to the
                                    // per-layer label for channel 0, to the shared name table, to
                                    // a generated name; a nonzero channel that matches none of
                                    // these keeps the empty text.
                                    if (canalMapeado != 0 && channelSlots.ContainsKey(canalMapeado) && !string.IsNullOrEmpty(channelSlots[canalMapeado].Label))
                                    {
                                        textoCanal = channelSlots[canalMapeado].Label;
                                    }
                                    else if (canalMapeado == 0 && channelValuesByLayer.ContainsKey(capaCanal) && !string.IsNullOrEmpty(channelValuesByLayer[capaCanal].Label))
                                    {
                                        textoCanal = channelValuesByLayer[capaCanal].Label;
                                    }
                                    else if (ChannelRules.ChannelNames.ContainsKey(canalMapeado))
                                    {
                                        textoCanal = ChannelRules.ChannelNames[canalMapeado];
                                    }
                                    else if (canalMapeado == 0)
                                    {
                                        if (capaCanal == 0)
                                        {
                                            textoCanal = StringPool.Get(111289);
                                        }
                                        else if ((int)capaCanal == ConstantPool.Get(27132))
                                        {
                                            textoCanal = StringPool.Get(43626);
                                        }
                                        else if ((int)capaCanal >= ConstantPool.Get(27136) && (int)capaCanal <= ConstantPool.Get(27140))
                                        {
                                            string prefijo = StringPool.Get(111298);
                                            // Each numbered range gives a prefix and a count: a
                                            // layer at the start of its range gets the base
                                            // number, and each following layer gets one more.
                                            int numeroCapa = ConstantPool.Get(27144) + (int)capaCanal - ConstantPool.Get(27148);
                                            textoCanal = prefijo + numeroCapa;
                                        }
                                        else if ((int)capaCanal >= ConstantPool.Get(27152) && (int)capaCanal <= ConstantPool.Get(27156))
                                        {
                                            string prefijo = StringPool.Get(110466);
                                            int numeroCapa = ConstantPool.Get(27160) + (int)capaCanal - ConstantPool.Get(27164);
                                            textoCanal = prefijo + numeroCapa;
                                        }
                                        else if ((int)capaCanal >= ConstantPool.Get(27168) && (int)capaCanal <= ConstantPool.Get(27172))
                                        {
                                            string prefijo = StringPool.Get(111307);
                                            int numeroCapa = ConstantPool.Get(27176) + (int)capaCanal - ConstantPool.Get(27180);
                                            textoCanal = prefijo + numeroCapa;
                                        }
                                    }

                                    // Normalisation runs on the name whichever branch produced it,
                                    // the empty text included.
                                    textoCanal = TextFormatter.Normalize(textoCanal);

                                    LayerEntry entradaDestino = null;

                                    // effectLayer picks which endpoint names the destination; with
                                    // no destination route the first two choices leave the
                                    // destination text empty, while the third reads the route's
                                    // own target.
                                    if (effectLayer == 0)
                                    {
                                        if (rutaDestino != null)
                                        {
                                            entradaDestino = rutaDestino.PitchBend;
                                        }
                                    }
                                    else if ((int)effectLayer == ConstantPool.Get(27184))
                                    {
                                        if (rutaDestino != null)
                                        {
                                            entradaDestino = rutaDestino.Aftertouch;
                                        }
                                    }
                                    else if ((int)effectLayer == ConstantPool.Get(27188))
                                    {
                                        entradaDestino = ruta.NoteOn;
                                    }

                                    // An entry found without a label is still passed to Normalize,
                                    // so what an empty label becomes depends on TextFormatter.
                                    if (entradaDestino != null)
                                    {
                                        textoDestino = TextFormatter.Normalize(entradaDestino.Label);
                                    }
                                }
                            }

                            // Each key gets two writes at different pooled offsets plus the key
                            // index, the first for the name and the second for the destination;
                            // both run for every key, even when the route index is past the list.
                            hoja.UpdatePageText((MidiChannel)(ConstantPool.Get(27192) + indiceTecla), (Sheet.ChangeSource)ConstantPool.Get(27196), textoCanal, ConstantPool.Get(27200) != 0);
                            hoja.UpdatePageText((MidiChannel)(ConstantPool.Get(27204) + indiceTecla), (Sheet.ChangeSource)ConstantPool.Get(27208), textoDestino, ConstantPool.Get(27212) != 0);

                            canalNota += ConstantPool.Get(27216);
                        }
                    }
                    else
                    {
                        // A sheet without LCDs still consumes its keys' route positions; a sheet
                        // with 8 faders moves canalNota on by 8, so the next sheet keeps its
                        // alignment.
                        canalNota += cantidadTeclasPorBloque;
                    }

                    numeroBloque += ConstantPool.Get(27224);
                }
            }
            else if (!omitirLimpieza)
            {
                // Inactive output: each key shows the value text stored under a key built from its
                // running channel number.
                var numeroCanal = ConstantPool.Get(27228);

                foreach (var elementoMolde in listaMoldes)
                {
                    var cantidadTeclasPorBloque = ((MidiControllerSettings)elementoMolde.Settings).NumeroFaders;

                    var hoja = elementoMolde as Sheet;

                    if (hoja != null && hoja.Settings.LCDs)
                    {
                        for (int indiceTecla = ConstantPool.Get(27232); indiceTecla < cantidadTeclasPorBloque; indiceTecla += ConstantPool.Get(27256))
                        {
                            string clave = string.Format(StringPool.Get(43173), numeroCanal + ConstantPool.Get(27236));

                            LayerEntry entradaCapa;
                            // A missing or null entry skips the write, so that key keeps its
                            // previous text.
                            if (channelSettingsByKey.TryGetValue(clave, out entradaCapa) && entradaCapa != null)
                            {
                                string texto = TextFormatter.Normalize(entradaCapa.ValueText);
                                hoja.UpdatePageText((MidiChannel)(ConstantPool.Get(27240) + indiceTecla), (Sheet.ChangeSource)ConstantPool.Get(27244), texto, ConstantPool.Get(27248) != 0);
                            }

                            numeroCanal += ConstantPool.Get(27252);
                        }
                    }
                    else
                    {
                        // As above, skipped sheets still advance numeroCanal by their fader count.
                        numeroCanal += cantidadTeclasPorBloque;
                    }
                }
            }

            // Runs in every branch, after all text writes, so each LCD sheet's primary dirty state
            // is cleared once its text is current.
            foreach (var elementoMolde in listaMoldes)
            {
                var hoja = elementoMolde as Sheet;
                if (hoja != null && hoja.Settings.LCDs)
                {
                    hoja.ClearPrimaryDirty();
                }
            }

            // Key states are refreshed only after the text pass, using the same skip-cleanup flag.
            RefreshKeyColours(omitirLimpieza);
        }

        private void RefreshKeyColours(bool omitirLimpieza = false)
        {
            var esActivoSonido = IsOutputActive();

            // A separate cached filter, so the sheets handled here can differ from those in
            // SyncChannels.
            var listaMoldes = configuration.Sources.OfType<ControlHandler>().Where(SyncCache.IsNoteOffMessage ?? (SyncCache.IsNoteOffMessage = SyncCache.Empty.IsNoteOffType)).ToList();

            var listaRutas = channelBindings[channelLayer];

            // Same route walk as SyncChannels, but only sheets whose preset is sustained receive
            // states; there is no reset step before it.
            if (esActivoSonido)
            {
                var canalNota = firstControlIndex;

                var capaVisible = channelRules.IsLayerVisible(channelLayer);

                var numeroBloque = ConstantPool.Get(27264);

                foreach (var elementoMolde in listaMoldes)
                {
                    var cantidadTeclasPorBloque = ((MidiControllerSettings)elementoMolde.Settings).NumeroFaders;

                    var elementoTexto = elementoMolde as Sheet;

                    if (elementoTexto != null && elementoTexto.Preset.IsSustained)
                    {
                        for (int indiceTecla = ConstantPool.Get(27268); indiceTecla < cantidadTeclasPorBloque; indiceTecla += ConstantPool.Get(27316))
                        {
                            // The starting code is kept when a route exists but neither table has
                            // an entry for its channel or layer.
                            byte edoTecla = (byte)ConstantPool.Get(27272);

                            bool esUltimaTecla = (!capaVisible || indiceTecla != cantidadTeclasPorBloque - ConstantPool.Get(27276))
                                ? ConstantPool.Get(27284) != 0
                                : numeroBloque == listaMoldes.Count - ConstantPool.Get(27280);

                            if (canalNota < listaRutas.Count | esUltimaTecla)
                            {
                                ChannelRoute ruta = null;

                                if (esUltimaTecla)
                                {
                                    ruta = layerBindings[channelLayer];
                                }
                                else
                                {
                                    ruta = listaRutas[canalNota];
                                }

                                if (ruta == null)
                                {
                                    // A null route gets its own pooled code instead of the
                                    // starting one.
                                    edoTecla = (byte)ConstantPool.Get(27288);
                                }
                                else
                                {
                                    ControladorVirtual.CanalesEnum canalMapeado = (ControladorVirtual.CanalesEnum)ruta.NoteOn.Channel;

                                    ControladorVirtual.CapasCanalesEnum capaCanal = ruta.NoteOn.Layer;

                                    // Channel slots decide the code for nonzero channels and
                                    // per-layer values for channel 0; unlike the name lookup, an
                                    // empty label does not matter here.
                                    if (canalMapeado != 0 && channelSlots.ContainsKey(canalMapeado))
                                    {
                                        edoTecla = channelSlots[canalMapeado].Code;
                                    }
                                    else if (canalMapeado == 0 && channelValuesByLayer.ContainsKey(capaCanal))
                                    {
                                        edoTecla = channelValuesByLayer[capaCanal].Code;
                                    }
                                }
                            }

                            // A state is queued for every key of a sustained sheet, including keys
                            // past the end of listaRutas, which keep the starting code.
                            elementoTexto.QueueNoteMessage((MidiChannel)(ConstantPool.Get(27304) + indiceTecla), edoTecla, ConstantPool.Get(27308) != 0);

                            canalNota += ConstantPool.Get(27312);
                        }
                    }
                    else
                    {
                        // Non-sustained sheets still advance canalNota by their key count so later
                        // sheets stay aligned.
                        canalNota += cantidadTeclasPorBloque;
                    }

                    numeroBloque += ConstantPool.Get(27320);
                }
            }
            else if (!omitirLimpieza)
            {
                // Inactive output without the skip flag clears note states on sustained sheets
                // instead of queuing new ones.
                foreach (var elementoMolde in listaMoldes)
                {
                    var elementoTexto = elementoMolde as Sheet;

                    if (elementoTexto != null)
                    {
                        if (elementoTexto.Preset.IsSustained)
                        {
                            elementoTexto.ClearNoteStates();
                        }
                    }
                }
            }

            // Dirty flags on sustained sheets are reset in every branch, after any queuing or
            // clearing.
            foreach (var elementoMolde in listaMoldes)
            {
                var elementoTexto = elementoMolde as Sheet;

                if (elementoTexto != null)
                {
                    if (elementoTexto.Preset.IsSustained)
                    {
                        elementoTexto.ResetDirtyFlag();
                    }
                }
            }
        }

        /// <summary>
        /// Listeners receive this instance and EventArgs.Empty; nothing happens when no handler is
        /// set.
        /// </summary>
        protected void RaiseChanged()
        {
            if (changedHandler != null)
            {
                changedHandler(this, EventArgs.Empty);
            }
        }
    }
}
