using System.ComponentModel;

namespace Gifster.ViewModels
{
    /// <summary>
    /// Base of the window view models: change notification and the user settings they keep.
    /// </summary>
    public abstract class WindowViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Restores the settings first, so a derived constructor already sees the restored values
        /// </summary>
        protected WindowViewModelBase()
        {
            RestoreSettings();
        }

        protected void RaisePropChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        internal abstract void RestoreSettings();

        internal abstract void SaveSettings();

        /// <summary>
        /// Called when the window closes: saves the settings
        /// </summary>
        public virtual void Close()
        {
            SaveSettings();
        }
    }
}
