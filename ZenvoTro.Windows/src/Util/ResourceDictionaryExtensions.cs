using System.Windows;

namespace ZenvoTro.Windows.Util
{
	public static class ResourceDictionaryExtensions
	{
		/// <summary>
		/// Merge resource to another resource. The main resource will not erase
		/// </summary>
		/// <param name="resourceTarget">Main resource</param>
		/// <param name="resourceToMerge">Resource to merge to main resource</param>
		/// <returns>Main resource</returns>
		public static ResourceDictionary MergeWith(this ResourceDictionary resourceTarget, ResourceDictionary resourceToMerge)
		{
			foreach (System.Collections.DictionaryEntry key in resourceToMerge)
			{
				// Keys already in the target win; only missing keys are copied over.
				if (!resourceTarget.Contains(key.Key))
					resourceTarget[key.Key] = key.Value;
			}

			// Merged dictionaries are appended without checking for duplicates, so repeat calls
			// add the same instances again.
			foreach (var mergedDictionary in resourceToMerge.MergedDictionaries)
			{
				resourceTarget.MergedDictionaries.Add(mergedDictionary);
			}

			return resourceTarget;
		}
	}
}
