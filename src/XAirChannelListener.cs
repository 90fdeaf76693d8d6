namespace Holders
{
    internal partial class XAirChannelListener : ChannelListener
    {
        private static int CANAL_COMIENZO_LISTA_NOMBRES;

        private static int CANAL_COMIENZO_TABLA_NOMBRES;

        /// <summary>
        /// Every Canal* array is indexed by modelIndex, so each one needs an entry for every model
        /// value Connect can pick.
        /// </summary>
        private int[] CanalRemote;
        private int[,] Nombres;
        private int[] CanalMaster;
        private int[] CanalBus;
        private int[] CanalFx;
        private int[] CanalDca;
        private int[] CanalPan;
        private int[] CanalMute;
        private int[] CanalNRPN_MSB_LR;
        private int[] CanalNRPN_MSB_1_2;
        private int[] CanalNRPN_MSB_3_4;
        private int[] CanalNRPN_MSB_5_6;
        private int[] CanalNRPN_MSB_FX1;
        private int[] CanalNRPN_MSB_FX2;
        private int[] CanalNRPN_MSB_FX3;
        private int[] CanalNRPN_MSB_FX4;
        private int[] CanalNRPN;
        private int[] CanalNRPN_Impar;
        private int[] CanalNRPN_Par;

        private void ObtenerScalesYNumeradores(int posicionX, int posicionY, out double escalaX, out double escalaY, out int origen)
        {
            // The casts to double matter, because integer division would truncate to zero for any
            // value below the range. For example, 64 over a range of 128 gives 0.5.
            escalaX = (double)posicionX / ScaleXrange[modelIndex];
            escalaY = (double)posicionY / rangeByModel[modelIndex];
            origen = posicionX;
        }

        public override bool Connect()
        {
            // A new mixer object is built on every call. On failure it is set back to null, and
            // SetChannelPan and SelectLayer then send nothing.
            mixer = new DigitalMixer((EvbeRo.Modelo.ModeloMezcladorDigitalEnum)KeyFactory.GetInt(24536));
            bool conectado = mixer.Connect();
            if (conectado)
            {
                int? posicionX, posicionY;
                System.Diagnostics.FileVersionInfo version = mixer.VersionInfo;
                // modelIndex starts from a default for the mixer type and is replaced only when the
                // version checks match. For any other mixer type, modelIndex keeps the value it
                // already had.
                if ((int)mixer.MixerType == 0)
                {
                    modelIndex = KeyFactory.GetInt(24540);
                    // This branch needs both version results to be equal, while the next accepts a
                    // second result at or above its threshold.
                    if (version.FileMajorPart == KeyFactory.GetInt(24544) && version.FileMinorPart == KeyFactory.GetInt(24548))
                    {
                        modelIndex = KeyFactory.GetInt(24552);
                    }
                    else if (version.FileMajorPart == KeyFactory.GetInt(24556) && version.FileMinorPart >= KeyFactory.GetInt(24560))
                    {
                        modelIndex = KeyFactory.GetInt(24564);
                    }
                }
                else if ((int)mixer.MixerType == KeyFactory.GetInt(24568))
                {
                    modelIndex = KeyFactory.GetInt(24572);
                    if (version.FileMajorPart == KeyFactory.GetInt(24576) && version.FileMinorPart >= KeyFactory.GetInt(24580))
                    {
                        modelIndex = KeyFactory.GetInt(24584);
                    }
                }
                // conectado is reassigned here, so the return value also reports whether the
                // coordinates were found. When they are not, the scales keep their earlier values.
                conectado = TryReadRange(out posicionX, out posicionY);
                if (conectado)
                {
                    // This must come after modelIndex is chosen, since the scale ranges are looked up
                    // by it.
                    ObtenerScalesYNumeradores(posicionX.Value, posicionY.Value, out levelScale, out levelRatio, out levelOffset);
                }
            }
            else
            {
                mixer = null;
            }
            return conectado;
        }

        public override void SetLevel(EvbeRo.ControladorVirtual.CapasCanalesEnum Capa, EvbeRo.ControladorVirtual.CanalesEnum Canal, bool Forzar)
        {

        }

        public override void SetChannelPan(EvbeRo.ControladorVirtual.CapasCanalesEnum Capa, EvbeRo.ControladorVirtual.CanalesEnum Canal)
        {
            if (mixer != null)
            {
                int CanalXair = (int)ChannelRules.ToXairChannel(Canal);
                SendMessage(Nombres[modelIndex, CanalXair], CanalRemote[modelIndex]);
            }
        }

        public override void SelectLayer(EvbeRo.ControladorVirtual.CapasCanalesEnum CapaRecibida)
        {
            if (mixer != null)
            {
                // The Bus7 to Bus12 and DCA layers send nothing.
                switch (CapaRecibida)
                {
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus7:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus8:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus9:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus10:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus11:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus12:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.DCAs:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.DCAsFX:
                        break;
                    // LR and both custom layouts share the LR value.
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.LR:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.CustomLayout1:
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.CustomLayout2:
                        SendMessage(CanalNRPN[modelIndex], CanalNRPN_MSB_LR[modelIndex]);
                        break;
                    // Buses come in pairs that share one MSB, with the odd bus sending
                    // CanalNRPN_Impar and the even bus CanalNRPN_Par. For example, Bus3 and Bus4
                    // both use CanalNRPN_MSB_3_4.
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus1:
                        SendMessage(CanalNRPN_Impar[modelIndex], CanalNRPN_MSB_1_2[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus2:
                        SendMessage(CanalNRPN_Par[modelIndex], CanalNRPN_MSB_1_2[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus3:
                        SendMessage(CanalNRPN_Impar[modelIndex], CanalNRPN_MSB_3_4[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus4:
                        SendMessage(CanalNRPN_Par[modelIndex], CanalNRPN_MSB_3_4[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus5:
                        SendMessage(CanalNRPN_Impar[modelIndex], CanalNRPN_MSB_5_6[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.Bus6:
                        SendMessage(CanalNRPN_Par[modelIndex], CanalNRPN_MSB_5_6[modelIndex]);
                        break;
                    // Each FX layer uses CanalNRPN_Impar with its own MSB.
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX1:
                        SendMessage(CanalNRPN_Impar[modelIndex], CanalNRPN_MSB_FX1[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX2:
                        SendMessage(CanalNRPN_Impar[modelIndex], CanalNRPN_MSB_FX2[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX3:
                        SendMessage(CanalNRPN_Impar[modelIndex], CanalNRPN_MSB_FX3[modelIndex]);
                        break;
                    case EvbeRo.ControladorVirtual.CapasCanalesEnum.FX4:
                        SendMessage(CanalNRPN_Impar[modelIndex], CanalNRPN_MSB_FX4[modelIndex]);
                        break;
                }

            }//If hay modelo
        }

        /// <summary>
        /// Call these only once modelIndex holds a valid index, because they read refreshValueByModel and their
        /// arrays without checking mixer.
        /// </summary>
        public void SendMasterLevel()
        {
            SendMessage(CanalMaster[modelIndex], refreshValueByModel[modelIndex]);
        }

        public void SendBusLevel()
        {
            SendMessage(CanalBus[modelIndex], refreshValueByModel[modelIndex]);
        }

        public void SendFxLevel()
        {
            SendMessage(CanalFx[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void SendDcaLevel()
        {
            SendMessage(CanalDca[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void SendPanLevel()
        {
            SendMessage(CanalPan[modelIndex], refreshValueByModel[modelIndex]);
        }
        public void SendMuteState()
        {
            SendMessage(CanalMute[modelIndex], refreshValueByModel[modelIndex]);
        }
    }
}
