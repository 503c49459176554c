using Shared.ServiceInterfaces;
using System.IO;
using System.Xml.Serialization;
using Xamarin.Forms;

namespace Shared.FileSystem
{
	/// <summary>
	/// Keeps one object as an XML file at Path, a full path in the app's data folder.
	/// </summary>
	public abstract class FileSerializer<T> where T : class
	{
		protected abstract string Path { get; }

		private IFileSystem fileSystem => DependencyService.Get<IFileSystem>();

		/// <summary>
		/// Null when the file does not exist yet.
		/// </summary>
		public T Load()
		{
			if (!fileSystem.FileExists(Path)) return null;

			using (StringReader reader = new StringReader(fileSystem.ReadAllText(Path)))
			{
				return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
			}
		}

		public void Save(T obj)
		{
			using (StringWriter writer = new StringWriter())
			{
				new XmlSerializer(typeof(T)).Serialize(writer, obj);
				fileSystem.WriteAllText(Path, writer.ToString());
			}
		}
	}
}
