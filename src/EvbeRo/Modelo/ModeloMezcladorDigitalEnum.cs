using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using Core.Modelo;


namespace EvbeRo.Modelo
{
    /// <summary>
    /// XAIR is value 0, so an unset mixer field defaults to XAIR rather than X32.
    /// </summary>
    public enum ModeloMezcladorDigitalEnum
    {
        XAIR,
        X32,
        // The smaller X AIR model, whose channel picker has its own layout; not offered by the
        // configuration dialog.
        XR12
    }
}
