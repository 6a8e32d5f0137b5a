/*
 * Declares three small enums for servicers, logo sources and database-cleaning intervals.
 */
namespace AlsaTix.Library
{
    public enum Servicers { Credit, Cash, Viva }

    public enum LogoSource { Company, Branch, Collaborator, Advertisement }
    public enum dbCleaning { Dayly, Weekly, Monthly, Yearly }
}
