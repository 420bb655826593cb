using System.Runtime.InteropServices;
using JalteRio.Letters;
using JalteRio.Utilities;

namespace JalteRio
{
    /// <summary>
    /// The COM source interface of Controller: COM clients receive its three events through these
    /// dispatch methods.
    /// </summary>
    [ComVisible(true)]
    [Guid("6B1F4C52-2D7E-4E0A-9C3B-8A5D2E7F1C40")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IController
    {
        [DispId(1)]
        void JalteRioEvent(Enums.CommsEvents commsEvent, string message, string stack);

        [DispId(2)]
        void OEProgressEvent(int percentage);

        [DispId(3)]
        void OETransmissionEvent(Letter letter);
    }
}
