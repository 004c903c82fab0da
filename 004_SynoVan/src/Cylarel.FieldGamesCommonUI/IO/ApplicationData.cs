/*
 * Exposes one process-wide IApplicationData, built on the first read of Current by the factory
 * that platform code must assign to CreateApplicationDataHandler beforehand. Until a factory is
 * set, every read throws NotImplementedException.
 */
using System;
using System.Threading;

namespace Cylarel.FieldGamesCommonUI.IO
{
    /// <summary>
    /// Provides access to application data.
    /// </summary>

    public class ApplicationData
    {
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.");
        }

        public static Func<IApplicationData> CreateApplicationDataHandler { get; set; } = null;

        /// <summary>
        /// Gets an instance of <see cref="IApplicationData"/>.
        /// </summary>
        public static IApplicationData Current
        {
            get 
            {
                var data = currentApplicationData.Value;
                if (data == null) throw NotImplementedInReferenceAssembly(); 
                return data; 
            }
        }
        
        /// <summary>
        /// PublicationOnly mode does not cache a thrown exception, so a read that fails before the
        /// handler is set can succeed once it is set. Concurrent first reads may each run the
        /// handler, but only one result is kept.
        /// </summary>
        private static readonly Lazy<IApplicationData> currentApplicationData = new Lazy<IApplicationData>(
            () => { return (CreateApplicationDataHandler ?? throw NotImplementedInReferenceAssembly())(); },
            LazyThreadSafetyMode.PublicationOnly);
    }
}
