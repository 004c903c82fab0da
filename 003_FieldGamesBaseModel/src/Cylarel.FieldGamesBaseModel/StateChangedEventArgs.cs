using System;

namespace Cylarel.FieldGamesBaseModel {
	/// <summary>
	/// Коллекция аргументов для обработки <see cref="Cylarel.FieldGamesBaseModel.FiniteStateMachine.StateChanged"/> события.
	/// </summary>
	public class StateChangedEventArgs : EventArgs{
        /// <summary>
        /// Иициализирует новый экземпляр класса <see cref="Cylarel.FieldGamesBaseModel.StateChangedEventArgs"/> с указанным имейм изменившегося состояния.
        /// </summary>
        /// <param name="propertyName">Имя изменившегося свойства.</param>
        public StateChangedEventArgs (string propertyName) {
			// The name as passed to OnPropertyChanged. FiniteStateMachine raises the event only
			// for names it has registered.
			this.PropertyName = propertyName;
		}
		/// <summary>
		/// Возвращает имя изменившегося состояния.
		/// </summary>
		public string PropertyName {
			// Get-only, so the name is fixed by the constructor.
			get;
		}
	}
}
