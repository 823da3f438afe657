// Stand-in for the maker's framework, which can't be had: a logged process under way.
using System.Diagnostics;

namespace VallaLio.Seed.Logging
{
    /// <summary>
    /// A process begun by a Logger, timed until it is ended.
    /// </summary>
    public class LogProcess
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the process.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the watch started when the process began.
        /// </summary>
        public Stopwatch Watch { get; set; }

        #endregion
    }
}
