/*
 * Uploads a list of text setup lines to a MIDI device one message at a time and forwards control
 * changes to the device. RunTransfer builds the lines and starts the chain with the first send. It
 * then blocks on an event until the last line is acknowledged or a timeout passes. OnDataReceived,
 * which handles each device reply, sends the next line or releases that wait. The two sides share
 * the line list, the current index and the event, so SendLines must set the list before any reply
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Core.Modelo;

namespace Holders
{
    /// <summary>
    /// Each line goes out only after the device answers the previous one, so a transfer's pace
    /// depends on the replies.
    /// </summary>
    public class SysexPatchUploader : ControlMidiSource
    {
        private Byte[] sysexHeader;
        /// <summary>
        /// Position of the line last sent within lines. It is also written into every outgoing
        /// message.
        /// </summary>
        private int currentIndex;
        private List<String> lines;
        /// <summary>
        /// Exists only while RunTransfer is waiting. It is null before and after, which the receive
        /// handler checks.
        /// </summary>
        private ManualResetEvent ackEvent;

        /// <summary>
        /// Nothing in the source sets the header bytes that open each line, so it starts empty.
        /// </summary>
        public SysexPatchUploader(ControladorMIDI controller) : base(controller)
        {
            sysexHeader = new Byte[0];
        }

        /// <summary>
        /// Resets the index before storing the list, so replies that arrive later advance through
        /// this list.
        /// </summary>
        private void SendLines(List<String> newLines)
        {
            currentIndex = KeyFactory.GetInt32(14436);
            lines = newLines;
            SendLine(newLines[KeyFactory.GetInt32(14440)]);
        }

        private void SendLine(String line)
        {
            List<Byte> message = new List<Byte>();
            message.AddRange(sysexHeader);
            Byte[] indexBytes = new Byte[KeyFactory.GetInt32(14444)];
            // The cast keeps only the low 8 bits of the index, so an index of 300 would be written
            // as 44.
            indexBytes[KeyFactory.GetInt32(14448)] = (Byte)currentIndex;
            message.AddRange(indexBytes);
            // Encoding.ASCII replaces characters outside 0–127 with '?', so lines must be plain
            // ASCII to arrive unchanged.
            message.AddRange(System.Text.Encoding.ASCII.GetBytes(line));
            message.Add((Byte)KeyFactory.GetInt32(14452));
            DataSender.Send(message.ToArray());
        }

        protected override void RunTransfer()
        {
            base.RunTransfer();
            ackEvent = new ManualResetEvent(KeyFactory.GetInt32(14456) != 0);
            List<String> setupLines = new List<String>();
            setupLines.Add(Messages.Get(42218));
            setupLines.Add(Messages.Get(42233));
            setupLines.Add(Messages.Get(42248));
            setupLines.Add(Messages.Get(42275));
            // The panel and ranged lines go in only for fader-bank controllers. The
            // other lines are sent either way.
            if (Settings.Zona == ZonasControladoresEnum.FaderBank)
            {
                setupLines.Add(Messages.Get(42306));
                setupLines.Add(Messages.Get(42321));
                setupLines.Add(Messages.Get(42354));
                setupLines.Add(Messages.Get(42385));
                setupLines.Add(Messages.Get(42414));
                setupLines.Add(Messages.Get(42439));
                setupLines.Add(Messages.Get(42464));
                setupLines.Add(Messages.Get(42485));
                for (int number = KeyFactory.GetInt32(14460); number <= KeyFactory.GetInt32(14492); number += KeyFactory.GetInt32(14488))
                {
                    bool sendNumber = number <= KeyFactory.GetInt32(14464) ? KeyFactory.GetInt32(14476) != 0 : (number < KeyFactory.GetInt32(14468) ? 1 : 0) == KeyFactory.GetInt32(14472);
                    if (number == KeyFactory.GetInt32(14480))
                    {
                        sendNumber = KeyFactory.GetInt32(14484) != 0;
                    }
                    if (sendNumber)
                    {
                        setupLines.Add(String.Format(Messages.Get(42500), number));
                        setupLines.Add(String.Format(Messages.Get(42523), number));
                    }
                }
                for (int entry = KeyFactory.GetInt32(14496); entry <= KeyFactory.GetInt32(14552); entry += KeyFactory.GetInt32(14548))
                {
                    bool sendEntry = entry <= KeyFactory.GetInt32(14500) ? KeyFactory.GetInt32(14512) != 0 : (entry < KeyFactory.GetInt32(14504) ? 1 : 0) == KeyFactory.GetInt32(14508);
                    if (entry >= KeyFactory.GetInt32(14516))
                    {
                        sendEntry = KeyFactory.GetInt32(14520) != 0;
                    }
                    if (sendEntry)
                    {
                        setupLines.Add(String.Format(Messages.Get(42594), entry));
                        // The second argument is an offset plus the entry. The text is chosen by
                        // whether the entry falls inside either of two configured ranges.
                        setupLines.Add(String.Format(Messages.Get(42657), KeyFactory.GetInt32(14524) + entry, entry >= KeyFactory.GetInt32(14528) && entry <= KeyFactory.GetInt32(14532) || entry >= KeyFactory.GetInt32(14536) && entry <= KeyFactory.GetInt32(14540) ? Messages.Get(42640) : Messages.Get(42619)));
                        setupLines.Add(String.Format(Messages.Get(42732), entry <= KeyFactory.GetInt32(14544) ? Messages.Get(42716) : Messages.Get(42723)));
                    }
                }
            }
            // This final line is added for every controller zone, so the list is never empty when
            // SendLines reads from it.
            setupLines.Add(Messages.Get(42755));
            SendLines(setupLines);
            // Returns after the timeout even without an acknowledgement, so a silent device cannot
            // block the transfer forever.
            ackEvent.WaitOne(KeyFactory.GetInt32(14556));
            ackEvent.Close();
            // Clearing the field makes a late reply skip Set instead of touching the closed event.
            ackEvent = null;
        }

        protected override void OnDataReceived(ReceivedMessageArgs args)
        {
            // Replies that are too short or carry a different marker byte are ignored and do not
            // advance the upload.
            if (args.Data.Length > KeyFactory.GetInt32(14560))
            {
                if (args.Data[KeyFactory.GetInt32(14564)] == KeyFactory.GetInt32(14568))
                {
                    if (currentIndex < lines.Count - KeyFactory.GetInt32(14572))
                    {
                        currentIndex += KeyFactory.GetInt32(14576);
                        SendLine(lines[currentIndex]);
                    }
                    else
                    {
                        // Catches errors from Set, such as the event closing between the null
                        // check and the call, on the receive thread.
                        try
                        {
                            if (ackEvent != null)
                            {
                                ackEvent.Set();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
        }

        public override void OnControlTouched(ControlMIDI control)
        {
            SendControlValue(control, KeyFactory.GetInt32(14588));
        }

        public override void OnControlValueChanged(ControlMIDI control, Single value)
        {
            // Only controls whose message type converts to 0 are forwarded. Other types change
            // nothing here.
            if ((int)control.TipoMensajeMIDI == 0)
            {
                // Convert.ToInt32 rounds half to even, so a scaled 2.5 becomes 2 and 3.5 becomes
                // 4.
                int midiValue = Convert.ToInt32(value * KeyFactory.GetSingle(14592));
                SendControlValue(control, midiValue);
            }
        }
    }
}
