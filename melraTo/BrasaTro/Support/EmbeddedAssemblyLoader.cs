/*
 * Supplies assemblies kept as encrypted manifest resources of the executing assembly. Initialize
 * must run first. It decodes a table of name and resource pairs, writes some resources beside the
 * executing assembly, records the rest in assemblyResources, and hooks AppDomain.AssemblyResolve.
 * When the runtime cannot find an assembly, ResolveAssembly finds its resource, decrypts it with
 * ResourceDecryptor, loads it from memory or from a temp file, and caches it.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace BrasaTro.Support
{
	internal class EmbeddedAssemblyLoader
	{
		/// <summary>
		/// Holds loaded assemblies keyed by the table key that matched, and is also the lock that
		/// serialises ResolveAssembly calls across threads.
		/// </summary>
		private static readonly Hashtable loadedAssemblies = new Hashtable();

		/// <summary>
		/// Maps each name from the decoded table to the manifest resource that holds it; only
		/// Initialize fills it.
		/// </summary>
		private static readonly Hashtable assemblyResources = new Hashtable();

		internal static void Initialize()
		{
			string text = "ﾾﾊﾋﾐﾪﾏﾛﾞﾋﾚﾍ\uFFD1ﾱﾺﾫￓ\uFFDFﾩﾚﾍﾌﾖﾐﾑￂￎ\uFFD1ￌ\uFFD1ￍ\uFFD1ￏￓ\uFFDFﾼﾊﾓﾋﾊﾍﾚￂﾑﾚﾊﾋﾍﾞﾓￓ\uFFDFﾯﾊﾝﾓﾖﾜﾴﾚﾆﾫﾐﾔﾚﾑￂￎﾞﾞﾜﾙﾙﾞￎﾝﾜﾛﾞￋￍￍﾝￜￜﾔﾘﾘￆﾗﾺ\uFFD0ﾝﾸﾭﾚﾮﾑﾌￔﾊￏﾍﾷﾇￏﾾￂￂￜￜﾹﾖﾓﾚﾬﾆﾌﾋﾚﾒﾼﾐﾑﾋﾍﾐﾓﾌￓ\uFFDFﾩﾚﾍﾌﾖﾐﾑￂￎ\uFFD1ￏ\uFFD1ￏ\uFFD1ￏￓ\uFFDFﾼﾊﾓﾋﾊﾍﾚￂﾑﾚﾊﾋﾍﾞﾓￓ\uFFDFﾯﾊﾝﾓﾖﾜﾴﾚﾆﾫﾐﾔﾚﾑￂￇￏￇﾝￇﾙￏﾜﾜￋￇﾞￍﾜￎￎￜￜﾏﾰﾥﾩﾼﾉﾚﾦﾈ\uFFD0ﾖﾘﾨￔ\uFFC9ﾵﾖﾗﾮﾪﾘﾈￂￂￜￜﾯﾐﾓﾚﾑﾋﾚﾍ\uFFD1ﾬﾗﾞﾍﾏﾬﾚﾍﾖﾞﾓﾖﾅﾚﾍￓ\uFFDFﾩﾚﾍﾌﾖﾐﾑￂￍ\uFFD1ￎￇ\uFFD1ￏ\uFFD1ￏￓ\uFFDFﾼﾊﾓﾋﾊﾍﾚￂﾑﾚﾊﾋﾍﾞﾓￓ\uFFDFﾯﾊﾝﾓﾖﾜﾴﾚﾆﾫﾐﾔﾚﾑￂￇﾙￋﾙￍￏￏￎￎￊ\uFFC8ￎﾚﾚￊﾙￜￜﾅﾛﾰￏﾮﾏﾳﾘﾑ\uFFC8ﾮﾽￆﾋﾝￊﾅﾛﾵￍﾌﾮￂￂￜￜﾬﾆﾌﾋﾚﾒ\uFFD1ﾨﾖﾑﾛﾐﾈﾌ\uFFD1ﾼﾐﾑﾋﾍﾐﾓﾌ\uFFD1ﾶﾑﾏﾊﾋ\uFFD1ﾫﾐﾐﾓﾔﾖﾋￓ\uFFDFﾩﾚﾍﾌﾖﾐﾑￂￌ\uFFD1ￊ\uFFD1ￋￏￎￍￇ\uFFD1ￎￓ\uFFDFﾼﾊﾓﾋﾊﾍﾚￂﾑﾚﾊﾋﾍﾞﾓￓ\uFFDFﾯﾊﾝﾓﾖﾜﾴﾚﾆﾫﾐﾔﾚﾑￂￌￎﾝﾙￌￇￊ\uFFC9ﾞﾛￌ\uFFC9ￋﾚￌￊￜￜﾰﾸﾘﾉﾦￍￌﾞﾍﾌﾙￎﾵﾦﾩﾥﾨﾫﾎﾩﾷﾾￂￂￜￜﾨﾯﾹﾫﾐﾐﾓﾔﾖﾋￓ\uFFDFﾩﾚﾍﾌﾖﾐﾑￂￌ\uFFD1ￊ\uFFD1ￋￏￎￍￇ\uFFD1ￎￓ\uFFDFﾼﾊﾓﾋﾊﾍﾚￂﾑﾚﾊﾋﾍﾞﾓￓ\uFFDFﾯﾊﾝﾓﾖﾜﾴﾚﾆﾫﾐﾔﾚﾑￂￌￎﾝﾙￌￇￊ\uFFC9ﾞﾛￌ\uFFC9ￋﾚￌￊￜￜﾦﾲﾑﾐﾓﾦﾵￆﾙﾆﾕ\uFFD0ﾾﾯﾵﾰﾭﾬﾋﾶﾻﾘￂￂￜￜ";
			char[] chars = text.ToCharArray();
			int index = 0;
			while (index < chars.Length)
			{
				// Each char is restored by its bitwise complement before the text is split into
				// entries.
				chars[index] = (char)(~chars[index]);
				index++;
			}
			text = new string(chars);
			string[] entries = text.Split(new string[1] { AutoCadMenu.StringTable2.GetString(6715) }, StringSplitOptions.RemoveEmptyEntries);
			if (entries != null && entries.Length >= 0)
			{
				// Entries are read in pairs: the even index is a name and the next index is a
				// manifest resource name.
				for (int entry = 0; entry < entries.Length; entry += 2)
				{
					// Resources whose name starts with this prefix are written to disk at start-up
					// instead of being resolved on demand.
					if (entries[entry + 1].StartsWith(AutoCadMenu.StringTable2.GetString(6720)))
					{
						// Any failure during extraction is swallowed, and the loop moves on to the
						// next pair.
						try
						{
							Assembly assembly = Assembly.GetExecutingAssembly();
							string targetPath = Path.Combine(Path.GetDirectoryName(assembly.Location), entries[entry]);
							if (!File.Exists(targetPath))
							{
								string[] resourceNames = assembly.GetManifestResourceNames();
								for (int i = 0; i < resourceNames.Length; i++)
								{
									string resourceName = resourceNames[i];
									if (resourceName == entries[entry + 1])
									{
										Stream stream = assembly.GetManifestResourceStream(resourceName);
										byte[] data = AutoCadMenu.ResourceDecryptor.Decrypt(stream);
										using (FileStream fileStream = new FileStream(targetPath, FileMode.Create, FileAccess.Write))
										{
											fileStream.Write(data, 0, data.Length);
										}
										stream.Close();
									}
								}
							}
						}
						catch
						{
						}
					}
					else
					{
						assemblyResources[entries[entry]] = entries[entry + 1];
					}
				}
			}
			// The handler is registered last, so the table is complete before the first resolve
			// request arrives.
			AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
		}

		/// <summary>
		/// Writes under a temp subfolder only when the file is missing, so an existing file is
		/// reused as it is. Returns the path in both cases.
		/// </summary>
		private static string WriteTempFile(byte[] data, string folder, string fileName, string extension)
		{
			folder = Path.Combine(Path.GetTempPath(), folder);
			string path = Path.Combine(folder, fileName + extension);
			if (!File.Exists(path))
			{
				Directory.CreateDirectory(folder);
				FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write);
				fileStream.Write(data, 0, data.Length);
				fileStream.Close();
			}
			return path;
		}

		/// <summary>
		/// Returns null when no key matches or the resource is absent, which leaves the request to
		/// other resolvers or to default probing.
		/// </summary>
		private static Assembly ResolveAssembly(object sender, ResolveEventArgs args)
		{
			lock (loadedAssemblies)
			{
				Assembly assembly = null;
				string name = args.Name;
				string resourceName = string.Empty;
				foreach (string key in assemblyResources.Keys)
				{
					// Matches keys that start with the requested full name; the first hit in hash
					// order is used, and the loaded assembly is cached under that key.
					if (!key.StartsWith(name))
					{
						continue;
					}
					assembly = loadedAssemblies[key] as Assembly;
					if (assembly != null)
					{
						return assembly;
					}
					resourceName = assemblyResources[key] as string;
					name = key;
					break;
				}
				if (resourceName.Length == 0)
				{
					return null;
				}
				Assembly executingAssembly = Assembly.GetExecutingAssembly();
				string[] resourceNames = executingAssembly.GetManifestResourceNames();
				for (int i = 0; i < resourceNames.Length; i++)
				{
					string candidate = resourceNames[i];
					if (!(candidate == resourceName))
					{
						continue;
					}
					Stream stream = executingAssembly.GetManifestResourceStream(candidate);
					byte[] rawAssembly = AutoCadMenu.ResourceDecryptor.Decrypt(stream);
					byte[] rawSymbols = null;
					try
					{
						// The symbol resource name is the assembly resource name plus a suffix.
						// This changed value is also the temp folder name used below.
						resourceName = resourceName + AutoCadMenu.StringTable2.GetString(6723);
						string[] symbolNames = executingAssembly.GetManifestResourceNames();
						for (int j = 0; j < symbolNames.Length; j++)
						{
							string symbolName = symbolNames[j];
							if (!(symbolName == resourceName))
							{
								continue;
							}
							Stream symbolStream = executingAssembly.GetManifestResourceStream(symbolName);
							rawSymbols = AutoCadMenu.ResourceDecryptor.Decrypt(symbolStream);
						}
					}
					catch (Exception)
					{
					}
					// Tries a memory load first, with symbols if any were found. FileLoadException
					// or BadImageFormatException switches to writing a temp file and loading from
					// it.
					bool loadFromFile = false;
					try
					{
						if (rawSymbols == null)
						{
							assembly = Assembly.Load(rawAssembly);
						}
						else
						{
							try
							{
								assembly = Assembly.Load(rawAssembly, rawSymbols);
							}
							catch (Exception)
							{
								assembly = Assembly.Load(rawAssembly);
							}
						}
					}
					catch (FileLoadException)
					{
						loadFromFile = true;
					}
					catch (BadImageFormatException)
					{
						loadFromFile = true;
					}
					if (loadFromFile)
					{
						string shortName = GetShortName(name);
						string assemblyPath = WriteTempFile(rawAssembly, resourceName, shortName, AutoCadMenu.StringTable2.GetString(6726));
						if (rawSymbols != null)
						{
							WriteTempFile(rawSymbols, resourceName, shortName, AutoCadMenu.StringTable2.GetString(6735));
						}
						assembly = Assembly.LoadFile(assemblyPath);
					}
					// Cached under the matched key, so the lookup loop returns this assembly next
					// time without decrypting again.
					loadedAssemblies[name] = assembly;
					return assembly;
				}
				return null;
			}
		}

		private static string GetShortName(string assemblyName)
		{
			int commaIndex = assemblyName.IndexOf(',');
			if (commaIndex >= 0)
			{
				assemblyName = assemblyName.Substring(0, commaIndex);
			}
			return assemblyName;
		}
	}
}
