/*
 * Item master record that is filled either by deserialization or from an offline result row, with
 * child rows attached afterwards. The row constructor copies the scalar columns. AddChild then
 * files each child record into its list, holding option items aside in a private list.
 * SerializeChildren must run last: it attaches those items to their options and writes the option
 * list into OptionBlob. OptionList is built lazily from OptionBlob and cached, and JsonIgnore
 * keeps that cache and the derived flags out of serialized output, so OptionBlob is the only
 * carrier of options.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Shared.Converters;
using Shared.Serializers;

namespace Shared.Ordering.Elements.Auxiliary
{
    #region ItemDetail

    /// <summary>
    /// The item master record returned by a lookup, search or browse. Options travel as JSON in
    /// OptionBlob so that edits made to them can be written back (see OptionHelper.Reblob).
    /// </summary>
    public class ItemDetail
    {
        /// <summary>
        /// Cache behind OptionList; null means the blob has not been read yet.
        /// </summary>
        private List<Option> optionList;
        /// <summary>
        /// Option items gathered by AddChild before they are matched to their options;
        /// SerializeChildren empties it.
        /// </summary>
        private List<OptionItem> optionItems = new List<OptionItem>();

        /// <summary>
        /// Leaves every property at its initialiser value, e.g. DefaultQty 1, ParDivisor 1,
        /// DefaultUOM 1 and all three units allowed.
        /// </summary>
        public ItemDetail()
        {
        }

        /// <summary>
        /// Builds from an offline result row keyed by lower-case column names. Child records are
        /// added afterwards through AddChild and finished with SerializeChildren.
        /// </summary>
        public ItemDetail(Dictionary<string, object> row)
        {
            // Every column is looked up by its lower-case key, so the row's keys must be lower
            // case to be found.
            ItemLookupId = Change.ToString(row, "itemlookupid");
            Number = Change.ToString(row, "number");
            Description = Change.ToString(row, "description");
            ListId = Change.ToString(row, "listid");

            Substitute = Change.ToString(row, "substitute");
            SubstitutePrompt = Change.ToBool(row, "substituteprompt");
            SubstituteMessage = Change.ToString(row, "substitutemessage");

            UPC1 = Change.ToString(row, "upc1");
            UPC2 = Change.ToString(row, "upc2");
            UPC3 = Change.ToString(row, "upc3");
            UPC4 = Change.ToString(row, "upc4");

            UOM1 = Change.ToString(row, "uom1");
            UOM2 = Change.ToString(row, "uom2");
            UOM3 = Change.ToString(row, "uom3");
            // The Allowed flags pass true as a third argument, the same value their property
            // initialisers use.
            AllowedUOM1 = Change.ToBool(row, "alloweduom1", true);
            AllowedUOM2 = Change.ToBool(row, "alloweduom2", true);
            AllowedUOM3 = Change.ToBool(row, "alloweduom3", true);
            // DefaultUOM, the RetailCounts, DefaultQty and ParDivisor are read without a third
            // argument, so the initialiser value of 1 is replaced by whatever Change gives for the
            // row.
            DefaultUOM = Change.ToInt32(row, "defaultuom");

            RetailCount1 = Change.ToInt32(row, "retailcount1");
            RetailCount2 = Change.ToInt32(row, "retailcount2");
            RetailCount3 = Change.ToInt32(row, "retailcount3");
            MinimumQty1 = Change.ToInt32(row, "minimumqty1");
            MinimumQty2 = Change.ToInt32(row, "minimumqty2");
            MinimumQty3 = Change.ToInt32(row, "minimumqty3");
            MaximumQty = Change.ToInt32(row, "maximumqty");
            DefaultQty = Change.ToInt32(row, "defaultqty");
            ParQty = Change.ToInt32(row, "parqty");
            ParDivisor = Change.ToInt32(row, "pardivisor");
            CheckInQty = Change.ToInt32(row, "checkinqty");
            CheckInFilter = Change.ToString(row, "checkinfilter");

            Cost1 = Change.ToFloat(row, "cost1");
            Cost2 = Change.ToFloat(row, "cost2");
            Cost3 = Change.ToFloat(row, "cost3");
            SRP1 = Change.ToFloat(row, "srp1");
            SRP2 = Change.ToFloat(row, "srp2");
            SRP3 = Change.ToFloat(row, "srp3");
            Savings1 = Change.ToFloat(row, "savings1");
            Savings2 = Change.ToFloat(row, "savings2");
            Savings3 = Change.ToFloat(row, "savings3");

            GroupId = Change.ToString(row, "groupid");
            GroupDescription = Change.ToString(row, "groupdescription");
            GroupColor = Change.ToString(row, "groupcolor");
            GroupLink = Change.ToString(row, "grouplink");
            TotalGroupId = Change.ToString(row, "totalgroupid");
            TotalGroupDescription = Change.ToString(row, "totalgroupdescription");
            CategoryId1 = Change.ToString(row, "categoryid1");
            CategoryId2 = Change.ToString(row, "categoryid2");

            Color = Change.ToString(row, "color");
            Watermark = Change.ToString(row, "watermark");
            WatermarkText = Change.ToString(row, "watermarktext");
            WatermarkColor = Change.ToString(row, "watermarkcolor");

            HtmlDisplay = Change.ToString(row, "htmldisplay");
            HtmlDetail1 = Change.ToString(row, "htmldetail1");
            HtmlDetail2 = Change.ToString(row, "htmldetail2");
            HtmlDetail3 = Change.ToString(row, "htmldetail3");
            HtmlDetail4 = Change.ToString(row, "htmldetail4");
            HtmlDetail5 = Change.ToString(row, "htmldetail5");
            HtmlFontSize = Change.ToDouble(row, "htmlfontsize");
            // The comma-separated index list becomes an int array. Empty pieces are dropped and
            // each piece is trimmed before conversion, so "2, 5,,7" gives {2, 5, 7}.
            SquareDisplayFields = Change.ToString(row, "squaredisplayfields").Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim().ToInt32()).ToArray();

            // Display slots come as numbered column triples: displayfield1, displayvalue1,
            // displaycolor1, and so on until a field column is missing.
            for (int i = 1; row.ContainsKey("displayfield" + i); i++)
            {
                // Only the field column ends the loop; value and colour may be absent. Slots after
                // a gap are never read, e.g. with displayfield3 missing, displayfield4 is skipped.
                DisplayList.Add(new Display(Change.ToString(row, "displayfield" + i), Change.ToString(row, "displayvalue" + i), Change.ToString(row, "displaycolor" + i)));
            }

            // An empty or absent tileactions column keeps the initialised empty list; a present
            // one is deserialized as a JSON array of strings.
            string tileActions = Change.ToString(row, "tileactions");
            if (!string.IsNullOrEmpty(tileActions)) TileActions = JSON.Deserialize<List<string>>(tileActions);

            PopUpDetail = Change.ToBool(row, "popupdetail");
            Audio = Change.ToString(row, "audio");
            ThumbnailLink = Change.ToString(row, "thumbnaillink");
            // IsOrderable passes true as a third argument, as its initialiser does, unlike the
            // other flags read here.
            IsOrderable = Change.ToBool(row, "isorderable", true);
            AllowTagPrint = Change.ToBool(row, "allowtagprint");
            AllowReceiptPrint = Change.ToBool(row, "allowreceiptprint");
            Guaranteed = Change.ToBool(row, "guaranteed");

            ExtraField1 = Change.ToString(row, "extrafield1");
            ExtraField2 = Change.ToString(row, "extrafield2");
            ExtraField3 = Change.ToString(row, "extrafield3");
            ExtraField4 = Change.ToString(row, "extrafield4");
            ExtraField5 = Change.ToString(row, "extrafield5");
        }

        #region Properties (Public)

        /// <summary>
        /// Key that child rows of an offline result point back to.
        /// </summary>
        public string ItemLookupId { get; set; }
        public string Number { get; set; }
        public string Description { get; set; }
        public string ListId { get; set; }

        /// <summary>
        /// Any non-empty value makes HasSubstitute true, which the watermark choice checks before
        /// alerts and the item's own watermark.
        /// </summary>
        public string Substitute { get; set; }
        public bool SubstitutePrompt { get; set; }
        public string SubstituteMessage { get; set; }

        /// <summary>
        /// The UPCs start as empty strings rather than null when nothing sets them.
        /// </summary>
        public string UPC1 { get; set; } = "";
        public string UPC2 { get; set; } = "";
        public string UPC3 { get; set; } = "";
        public string UPC4 { get; set; } = "";

        /// <summary>
        /// Unit names: 1 singles, 2 cases, 3 pallets.
        /// </summary>
        public string UOM1 { get; set; }
        public string UOM2 { get; set; }
        public string UOM3 { get; set; }
        public bool AllowedUOM1 { get; set; } = true;
        public bool AllowedUOM2 { get; set; } = true;
        public bool AllowedUOM3 { get; set; } = true;
        public int DefaultUOM { get; set; } = 1;

        public int RetailCount1 { get; set; } = 1;
        public int RetailCount2 { get; set; } = 1;
        public int RetailCount3 { get; set; } = 1;
        public int MinimumQty1 { get; set; }
        public int MinimumQty2 { get; set; }
        public int MinimumQty3 { get; set; }
        public int MaximumQty { get; set; }
        public int DefaultQty { get; set; } = 1;
        public int ParQty { get; set; }
        public int ParDivisor { get; set; } = 1;
        public int CheckInQty { get; set; }
        public string CheckInFilter { get; set; }

        public float Cost1 { get; set; }
        public float Cost2 { get; set; }
        public float Cost3 { get; set; }
        public float SRP1 { get; set; }
        public float SRP2 { get; set; }
        public float SRP3 { get; set; }
        public float Savings1 { get; set; }
        public float Savings2 { get; set; }
        public float Savings3 { get; set; }

        public string GroupId { get; set; }
        public string GroupDescription { get; set; }
        public string GroupColor { get; set; }
        public string GroupLink { get; set; }
        public string TotalGroupId { get; set; }
        public string TotalGroupDescription { get; set; }
        public string CategoryId1 { get; set; }
        public string CategoryId2 { get; set; }

        public string Color { get; set; }
        /// <summary>
        /// WatermarkProperties as JSON; overrides the order's watermark for this item.
        /// </summary>
        public string Watermark { get; set; }
        public string WatermarkText { get; set; }
        public string WatermarkColor { get; set; }

        public string HtmlDisplay { get; set; }
        public string HtmlDetail1 { get; set; }
        public string HtmlDetail2 { get; set; }
        public string HtmlDetail3 { get; set; }
        public string HtmlDetail4 { get; set; }
        public string HtmlDetail5 { get; set; }
        public double HtmlFontSize { get; set; }
        /// <summary>
        /// Indexes into DisplayList shown on square tiles.
        /// </summary>
        public int[] SquareDisplayFields { get; set; } = new int[0];

        public bool PopUpDetail { get; set; }
        public string Audio { get; set; }
        public string ThumbnailLink { get; set; }
        public bool IsOrderable { get; set; } = true;
        public bool AllowTagPrint { get; set; }
        public bool AllowReceiptPrint { get; set; }
        public bool Guaranteed { get; set; }

        public string ExtraField1 { get; set; }
        public string ExtraField2 { get; set; }
        public string ExtraField3 { get; set; }
        public string ExtraField4 { get; set; }
        public string ExtraField5 { get; set; }

        /// <summary>
        /// Tile action buttons for this item: keywords (uom, history, substitute, prebook,
        /// component) or TileAction JSON.
        /// </summary>
        public List<string> TileActions { get; set; } = new List<string>();

        /// <summary>
        /// The child lists start empty so AddChild can append to them without a null check.
        /// </summary>
        public List<QuantityBreak> QuantityBreakList { get; set; } = new List<QuantityBreak>();
        public List<History> HistoryList { get; set; } = new List<History>();
        public List<ForceOut> ForceOutList { get; set; } = new List<ForceOut>();
        public List<Component> ComponentList { get; set; } = new List<Component>();
        public List<Complement> ComplementList { get; set; } = new List<Complement>();
        public List<Image> ImageList { get; set; } = new List<Image>();
        /// <summary>
        /// The row constructor fills this list in slot order, so slot 1 lands at position 0.
        /// </summary>
        public List<Display> DisplayList { get; set; } = new List<Display>();

        /// <summary>
        /// JSON text of the option list and the only serialized form of the options, since
        /// OptionList is ignored by JSON.
        /// </summary>
        public string OptionBlob { get; set; }

        #region Ignores

        /// <summary>
        /// Read from OptionBlob on first use and kept, so edits to the options stay on the same
        /// objects until they are written back to the blob.
        /// </summary>
        [JsonIgnore]
        public List<Option> OptionList
        {
            get
            {
                // The blob is read only on the first get; later changes to OptionBlob are not seen
                // until OptionList is set to null.
                if (optionList == null)
                {
                    // An empty blob, or one whose deserialization yields null, leaves an empty
                    // list, so the getter never returns null.
                    optionList = string.IsNullOrEmpty(OptionBlob) ? null : JSON.Deserialize<List<Option>>(OptionBlob);
                    if (optionList == null) optionList = new List<Option>();
                }
                return optionList;
            }
            // Setting null clears the cache so the next get reads OptionBlob again. Any other list
            // is used as given, and this setter leaves OptionBlob unchanged.
            set { optionList = value; }
        }

        [JsonIgnore]
        public bool HasSubstitute => !string.IsNullOrEmpty(Substitute);

        [JsonIgnore]
        public bool ThumbnailExists => !string.IsNullOrEmpty(ThumbnailLink);

        /// <summary>
        /// A thumbnail link alone is enough for the item to count as having an image.
        /// </summary>
        [JsonIgnore]
        public bool ImageExists => ImageList.Count > 0 || ThumbnailExists;

        #endregion

        #endregion

        #region Methods (Public)

        /// <summary>
        /// Files a child record of an offline result under its list; option items wait for
        /// SerializeChildren to find their option.
        /// </summary>
        public void AddChild(object child, System.Type type)
        {
            // Types not listed here are ignored without error, and a child whose runtime type
            // differs from type throws InvalidCastException. Options go through the OptionList
            // getter, so any blob already on the item is read first and new options are appended
            // to it.
            if (type == typeof(ForceOut)) ForceOutList.Add((ForceOut)child);
            else if (type == typeof(History)) HistoryList.Add((History)child);
            else if (type == typeof(OptionItem)) optionItems.Add((OptionItem)child);
            else if (type == typeof(Option)) OptionList.Add((Option)child);
            else if (type == typeof(Image)) ImageList.Add((Image)child);
            else if (type == typeof(Complement)) ComplementList.Add((Complement)child);
            else if (type == typeof(Component)) ComponentList.Add((Component)child);
            else if (type == typeof(QuantityBreak)) QuantityBreakList.Add((QuantityBreak)child);
        }

        /// <summary>
        /// Puts each option item under the option whose OptionId it names, then writes the
        /// options into OptionBlob.
        /// </summary>
        public void SerializeChildren()
        {
            // Must run after every AddChild call. A second call attaches nothing more, because the
            // pending list has already been cleared, but it still rewrites the blob.
            foreach (Option option in OptionList)
            {
                if (option.OptionItems == null) option.OptionItems = new List<OptionItem>();
                // Items are matched by OptionOfflineId equal to OptionId, and items with no
                // matching option are lost when the list is cleared. E.g. with options A and B and
                // items pointing to A, A and C, A gets two items, B none, and the C item is
                // dropped.
                option.OptionItems.AddRange(optionItems.Where(x => x.OptionOfflineId == option.OptionId));
            }
            optionItems.Clear();

            // The blob is rewritten from the cached list, so options loaded from an earlier blob
            // are written back together with new ones.
            OptionBlob = JSON.Serialize(OptionList);
        }

        #endregion
    }

    #endregion
}
