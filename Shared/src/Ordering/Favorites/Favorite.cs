/*
 * Favourite record saved locally through a nested Writer, which the constructor installs, and then
 * sent on by SendableEntity's Sync. Save writes with the modified time applied and then calls
 * Sync, so the record being sent already carries the ID the repository gave it.
 */
using Shared.Core.Base;
using Shared.Data.Repositories;

namespace Shared.Ordering.Favorites
{
    /// <summary>
    /// A customer's favourite mark on an item number. A removed favourite is kept with IsFavorite
    /// false so the server learns of the change.
    /// </summary>
    public class Favorite : SendableEntity
    {
        public Favorite()
        {
            databaseWriter = new Writer(this);
        }

        public string Customer { get; set; }
        public string Item { get; set; }
        public bool IsFavorite { get; set; }

        public void Save()
        {
            databaseWriter.Save(true);
            // Sync runs only after the local write has returned; if the write throws, nothing is
            // sent.
            Sync();
        }

        public class Writer : Data.Interfaces.IDatabaseWriter
        {
            private Favorite _favorite;
            private Repository<Favorite> repo;
            /// <summary>
            /// The repository is created on first use and then reused by this writer.
            /// </summary>
            private Repository<Favorite> repository => repo ?? (repo = new Repository<Favorite>());

            public Writer(Favorite favorite)
            {
                this._favorite = favorite;
            }

            public void Save(bool applyModifiedDateTime = true)
            {
                _favorite.ID = repository.Save(_favorite, applyModifiedDateTime);
            }

            public void ForceSave()
            {
                // Unlike Save, this leaves the modified time as it is.
                _favorite.ID = repository.Save(_favorite, applyModifiedDateTime: false);
            }

            public void Remove()
            {
                repository.Delete(_favorite);
            }

            public void ReportSynced()
            {
                // Writes the record through Update rather than Save, so the ID is left unchanged.
                repository.Update(_favorite);
            }
        }
    }
}
