/*
 * Table creation outcome: either Created, the zero default, or Migrated.
 */
namespace Shared.WebApi.Offline.DB
{
    public enum CreateTableResult
    {
        Created,
        Migrated
    }
}
