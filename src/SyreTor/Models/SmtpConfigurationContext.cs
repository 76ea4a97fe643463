namespace SyreTor.Models
{
    /// <summary>
    /// Indicates the location of SMTP configuration data
    /// </summary>
    public enum SmtpConfigurationContext
    {
        /// <summary>
        /// Configuration file app.config
        /// </summary>
        ConfigFile,


        /// <summary>
        /// Web application database
        /// </summary>
        DataBase,


        /// <summary>
        /// Both the database and the configuration file are equally valid
        /// </summary>
        Mixed,


        /// <summary>
        /// Indicates the configuration is in an unknown for the program place or
        /// can not be determined automatically
        /// </summary>
        Unknown
    }
}
