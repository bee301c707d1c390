/*
 * User options as properties, with INotifyPropertyChanged so WPF bindings refresh when one
 * changes.
 */
using System.ComponentModel;
using System.Threading.Tasks;

namespace UI.Interfaces
{
    public interface ISettings : INotifyPropertyChanged
    {
        bool Boarded { get; set; }

        bool CheckDepsEveryLaunch { get; set; }
        bool ManualWiFiOptionInHome { get; set; }
        bool CloseToSysTray { get; set; }

        bool RetinaModeEnabled { get; set; }

        void RevokeAccessToKnownDevices();
        bool GPUDiffEnabled { get; set; }
        /// <summary>
        /// Nullable: null is a third state besides on and off.
        /// </summary>
        bool? HIDEnabled { get; set; }

        Task ResetToSuggested(bool?  retinaModeAvailability);
    }
}
