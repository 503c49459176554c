/*
 * Declares save, forced-save, remove and sync-report operations for persistable objects.
 */
namespace Shared.Data.Interfaces
{
    public interface IDatabaseWriter
    {
        void Save(bool applyModifiedDateTime = true);
        void ForceSave();
        void Remove();
        void ReportSynced();
    }
}
