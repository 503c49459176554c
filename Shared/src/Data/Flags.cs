using Shared.ServiceInterfaces;
using Shared.FileSystem;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Shared.Data
{
	/// <summary>
	/// Flags are persistent on/off switches. Set a flag using the key,
	/// if the flag is present, then the recorded action has been taken
	/// </summary>
	public class Flags
	{
		/// <summary>
		/// Loaded from flags.xml on first use and then kept in memory. Every change rewrites the
		/// whole file.
		/// </summary>
		private static Flags flags;
		/// <summary>
		/// Public so the XML serializer can read and write it. Flags keep the order in which they
		/// were set.
		/// </summary>
		public List<string> Collection = new List<string>();

		public class Serializer : FileSerializer<Flags>
		{
			protected override string Path => DependencyService.Get<IFileSystem>().Path + "/flags.xml";
		}

		/// <summary>
		/// Set a flag with the given key
		/// </summary>
		public static void Set(string flag)
		{
			prepare();
			// A flag that is already set is not added again and causes no write.
			if (!Has(flag))
			{
				flags.Collection.Add(flag);
				save(flags);
			}
		}

		/// <summary>
		/// Remove a flag with the given key
		/// </summary>
		public static void Remove(string flag)
		{
			prepare();
			// The file is rewritten even when the flag was not present.
			flags.Collection.Remove(flag);
			save(flags);
		}

		/// <summary>
		/// Does the flag exist, which is a key'ed string, indicating
		/// persistent status of some condition
		/// </summary>
		public static bool Has(string flag)
		{
			prepare();
			return flags.Collection.Contains(flag);
		}

		/// <summary>
		/// Remove all set flags
		/// </summary>
		public static void Reset()
		{
			prepare();
			flags.Collection.Clear();
			save(flags);
		}

		/// <summary>
		/// Prepare the flags file from disk
		/// </summary>
		private static void prepare()
		{
			if (flags == null)
			{
				// If Load returns null, the flags start empty.
				flags = new Serializer().Load();
				if (flags == null) flags = new Flags();
			}
		}

		/// <summary>
		/// Save flags to disk
		/// </summary>
		private static void save(Flags flags)
		{
			new Serializer().Save(flags);
		}
	}
}
