using System;
using System.Collections.Generic;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// A model some of whose properties are its states: a change of one of them is a change of state.
    /// </summary>
    public abstract class FiniteStateMachine : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Names added by RegisterStateProperty. A change of any of them also raises StateChanged.
        /// </summary>
        private readonly HashSet<string> stateProperties = new HashSet<string>();
        /// <summary>
        /// How deeply BeginBatch calls are nested. While it is above zero, change notifications are
        /// dropped, not deferred.
        /// </summary>
        private int batchLevel;

        #endregion Fields

        #region Events

        public event EventHandler<StateChangedEventArgs> StateChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Starts a batch of changes: no change is told while it lasts; whoever ends it tells the result.
        /// </summary>
        protected void BeginBatch()
        {
            batchLevel++;
        }

        protected void EndBatch()
        {
            // Kept at zero or above. An extra EndBatch would otherwise leave it at -1, and the
            // next BeginBatch would bring it only to 0, letting notifications through.
            batchLevel = Math.Max(0, batchLevel - 1);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // Nothing is queued here. The code that ends the batch must raise the changes itself.
            if (batchLevel > 0)
            {
                return;
            }

            base.OnPropertyChanged(propertyName);

            // PropertyChanged is raised first, so StateChanged handlers run after bindings have
            // heard of the change.
            if (stateProperties.Contains(propertyName))
            {
                OnStateChanged(propertyName);
            }
        }

        protected virtual void OnStateChanged(string propertyName)
        {
            StateChanged?.Invoke(this, new StateChangedEventArgs(propertyName));
        }

        protected void RegisterStateProperty(string propertyName)
        {
            stateProperties.Add(propertyName);
        }

        #endregion Methods
    }
}
