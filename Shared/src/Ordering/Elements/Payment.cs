/*
 * Invoice payment element stored in SQLite through a nested Writer, which the constructor installs
 * as the element's database writer. The AR link and display helpers are kept out of both the table
 * and JSON. The link is stored instead as ParentID, which Save refreshes from the AR before
 * writing, and Locked follows the owning AR.
 */
using Newtonsoft.Json;
using Shared.Data.Repositories;
using Shared.Ordering.Headers;
using SQLite;

namespace Shared.Ordering.Elements
{
    /// <summary>
    /// One invoice of an AR set with the amount paid against it.
    /// </summary>
    public class Payment : Base.Element
    {
        public Payment()
        {
            databaseWriter = new Writer(this);
        }

        public string Number { get; set; }
        public string Date { get; set; }
        public string Description { get; set; }
        public float Total { get; set; }
        public float Paid { get; set; }
        public bool Selected { get; set; }

        [Ignore, JsonIgnore]
        public AR AR { get; set; }

        [Ignore, JsonIgnore]
        public string NumberDisplay => "#" + Number;

        [Ignore, JsonIgnore]
        public override bool Locked => AR != null && AR.Locked;

        public class Writer : Data.Interfaces.IDatabaseWriter
        {
            private Payment _payment;
            private Repository<Payment> repo;
            /// <summary>
            /// The repository is created on first use and then reused by this writer.
            /// </summary>
            private Repository<Payment> repository => repo ?? (repo = new Repository<Payment>());

            public Writer(Payment payment)
            {
                this._payment = payment;
            }

            public void Save(bool applyModifiedDateTime = true)
            {
                if (_payment.AR != null) _payment.ParentID = _payment.AR.ID;
                // The payment's ID is replaced by the value the repository's Save returns.
                _payment.ID = repository.Save(_payment, applyModifiedDateTime);
            }

            public void ForceSave()
            {
                // Unlike Save, ParentID is not refreshed from AR and the modified time is not
                // applied.
                _payment.ID = repository.Save(_payment, applyModifiedDateTime: false);
            }

            public void Remove()
            {
                repository.Delete(_payment);
            }

            public void ReportSynced()
            {
                // Writes the record through Update rather than Save, so ParentID and ID are left
                // untouched.
                repository.Update(_payment);
            }
        }
    }
}
