/*
 * Classifies SQLite lines, with UNKNOWN as the zero default, then command, select, set, if, endif
 * and param.
 */
namespace Shared.WebApi.Offline.DB
{
    public enum SQLiteLineType
    {
        UNKNOWN,
        COMMAND,
        SELECT,
        SET,
        IF,
        ENDIF,
        PARAM
    }
}
