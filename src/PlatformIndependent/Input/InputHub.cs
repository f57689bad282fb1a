/*
 * Two input contracts. A virtual device reads, clears and rebinds controls per InputButton and
 * saves or resets its configuration. A hub is itself such a device and also lists the available
 * devices and models. Subscriptions to connect and disconnect notices each return an IDisposable
 * for ending them.
 */
using System;

namespace PlatformIndependent.Input
{
    public interface IVirtualInputDevice
    {
        void Initialize();

        void Update();

        string Name { get; }

        InputGroup GetControl(InputButton button);

        bool WasInputEscapePressed { get; }

        bool WasAnyButtonPressed { get; }

        bool WasAnyInputReceived { get; }

        void ClearButton(InputButton button);

        /// <summary>
        /// ClearControl and SetControl unbind or bind one platform control for a button, and
        /// IsControlFree checks a platform control.
        /// </summary>
        void ClearControl(InputButton button, PlatformControl platformControl);

        void SetControl(InputButton button, PlatformControl platformControl);

        bool IsControlFree(PlatformControl platformControl);

        void SaveConfiguration();

        void ResetConfiguration();

        HybridContent ReplaceButtonNames(string text);
    }

    /// <summary>
    /// Because InputHub extends IVirtualInputDevice, the hub can be queried like a single device.
    /// </summary>
    public interface InputHub : IVirtualInputDevice
    {
        int AvailableDeviceModels { get; }

        string[] AvailableDevicesNames { get; }

        int AvailableDevices { get; }

        IVirtualInputDevice GetDevice(int idx);

        void Reset();

        void Release();

        IDisposable SubscribeToDeviceConnected(Action<IVirtualInputDevice> action);

        IDisposable SubscribeToDeviceDisconnected(Action<IVirtualInputDevice> action);
    }
}
