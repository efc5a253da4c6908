/*
 * Carries the result of a background update check to UpdateCheckCompleted handlers, together with
 * a Handled flag that starts false and that handlers may set.
 */
namespace SELVARIA.Deployment.Updating {
    
    using System;
    

    /// <summary>The event data for UpdateCheckInBackground.UpdateCheckCompleted event.</summary>
    public sealed class UpdateCheckCompletedEventArgs : EventArgs {
        
        bool updateAvailable;

        bool handled;

        public UpdateCheckCompletedEventArgs(bool updateAvailable) {
            this.updateAvailable = updateAvailable;
        }

        /// <summary>
        /// Fixed at construction; there is no setter.
        /// </summary>
        public bool UpdateAvailable {
            get {
                return updateAvailable;
            }
        }

        public bool Handled {
            get {
                return handled;
            }
            set {
                handled = value;
            }
        }
    }
}
