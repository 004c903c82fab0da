using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Cylarel.FieldGamesBaseModel
{
    /// <summary>
    /// A model that tells its listeners when one of its properties changes.
    /// </summary>
    [DataContract]
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region Constants

        private const double Epsilon = 0.00001;

        #endregion Constants

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Compares two numbers with a small tolerance.
        /// </summary>
        public static bool AreEquals(double value1, double value2)
        {
            return Math.Abs(value1 - value2) < Epsilon;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the change of the property that the expression reads.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        #endregion Methods
    }
}
