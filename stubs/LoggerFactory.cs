// Stand-in for the maker's framework, which can't be had: where the library finds its logger.
namespace VallaLio.Seed.Logging
{
    /// <summary>
    /// Holds the logger of the program; null turns logging off.
    /// </summary>
    public static class LoggerFactory
    {
        /// <summary>
        /// Gets or sets the main logger, by default one writing to standard error.
        /// </summary>
        public static Logger MainLogger { get; set; } = new Logger();
    }
}
