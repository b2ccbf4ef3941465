/*
 * Serves assemblies the runtime cannot find on its own by hooking AppDomain.AssemblyResolve and
 * answering each request from a cache, from the assemblies already loaded, or from a manifest
 * resource embedded in this assembly. loadEmbeddedAssemblies must run before the first failed
 * lookup. After that, OnResolveAssembly reduces the requested name with GetSimpleAssemblyName,
 * derives a resource name from it, and loads the bytes from memory, falling back to a temp file
 * when that load throws. Two static hashtables keep state across calls: one holds resolved
 * assemblies by requested name, the other holds temp paths already written. A lock on the first
 * one serialises resolution.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;


namespace SolmeRen.Bootstrap
{
    class EmbeddedAssemblyResolver
    {         
        /*----------------------------------------------------------------------------------------------------------------------
        **----------------------------------------------------------------------------------------------------------------------
        */

        internal static void loadEmbeddedAssemblies()
        {	
            // Repeated calls attach the handler only once, so each failed lookup runs resolution a
            // single time.
            if ( ! m_fAssembliesLoaded)
            {	
                m_fAssembliesLoaded = true;
                AppDomain currentDomain = AppDomain.CurrentDomain;
                currentDomain.AssemblyResolve += new ResolveEventHandler( OnResolveAssembly );
            }
        }
     
        //----------------------------------------------------------------------------------------------------------------------
     
        private static Assembly OnResolveAssembly(object sender, ResolveEventArgs e) 
        {	
            // Because both the cache check and the insert happen under this lock, a second thread
            // asking for the same name finds the cached entry instead of loading it again.
            lock (m_hashtableAssemblyMap)
            {	
                string sAssemblyName = e.Name.Trim();

                // The key is the full requested name, so requests that differ only in version or
                // culture are cached separately. A hit skips both searches and is returned by the
                // final else branch.
                Assembly assemblyTarget = (Assembly)m_hashtableAssemblyMap[sAssemblyName];
                if (assemblyTarget == null)
                {	
                    try
                    {
                        string name = GetSimpleAssemblyName(sAssemblyName);
                        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                        for (int i = 0; i < assemblies.Length; i++)
                        {
                            Assembly assembly = assemblies[i];
                            if (assembly.GetName().Name.ToUpper() == name.ToUpper())
                            {
                                return assembly; // We know for sure that referenced DLL is already loaded by CLR. Just return it!
                            }
                        }
                    }
                    catch {}
                }

                if (assemblyTarget == null)
                {
                    try
                    {				 
                        RSACryptoServiceProvider.UseMachineKeyStore = true;
                  
                        string simpleName = GetSimpleAssemblyName(sAssemblyName);
                        byte[] nameBytes = System.Text.Encoding.Unicode.GetBytes(simpleName);
                        // The name is a fixed prefix plus the Base64 of the MD5 of the simple
                        // name's UTF-16 bytes. The 16-byte hash always gives 24 characters ending
                        // in "==", so resources must be embedded under names built the same way.
                        string resourceName = "b0494a1f-4bd3-" + Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(nameBytes));
                        Stream resourceStream = Assembly.GetAssembly(typeof(EmbeddedAssemblyResolver)).GetManifestResourceStream(resourceName);
                        if (resourceStream != null)
                        {
                            try
                            {
                                BinaryReader reader = new BinaryReader(resourceStream);
                                reader.BaseStream.Position = 0;

                                byte[] assemblyBytes = new byte[resourceStream.Length];
                                reader.Read(assemblyBytes, 0, assemblyBytes.Length);
                                reader.Close();

                                bool fFileExistenceError = false;
                                Assembly tempAsm = null;

                                // Only FileLoadException and BadImageFormatException switch to
                                // loading from disk. Any other exception reaches an outer catch,
                                // and the method returns null.
                                try
                                {
                                    tempAsm = Assembly.Load(assemblyBytes);
                                }
                                catch (FileLoadException)
                                {
                                    fFileExistenceError = true;
                                }
                                catch (BadImageFormatException)
                                {
                                    // seen this occur on bad binary files.
                                    fFileExistenceError = true;
                                }

                                // Files that cannot be loaded from memory directly are loaded from a temp file
                                if (fFileExistenceError == true)
                                {
                                    string sDllFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), resourceName);
                                    string sFilePath = System.IO.Path.Combine(sDllFilePath, simpleName + ".dll");
                                    
                                    // Within one process the file is written at most once. An
                                    // existing file is reused only after its path has been
                                    // recorded here, and the path is recorded before writing, so a
                                    // failed write is not retried and LoadFile uses whatever is on
                                    // disk.
                                    if (!System.IO.File.Exists( sFilePath ) || ! m_hashtableEmbeddedAssemblies.ContainsKey( sFilePath))
                                    {
                                        try
                                        {
                                            m_hashtableEmbeddedAssemblies[sFilePath] = null;

                                            if ( ! System.IO.Directory.Exists(System.IO.Path.GetDirectoryName( sFilePath )))
                                            {
                                                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName( sFilePath ));
                                            }
                                        
                                            System.IO.FileStream fileActualAssembly = new System.IO.FileStream(sFilePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                                            fileActualAssembly.Write(assemblyBytes, 0, assemblyBytes.Length);
                                            fileActualAssembly.Close();
                                        }
                                        catch {}
                                    }
                                    
                                    tempAsm = Assembly.LoadFile(sFilePath);
                                    m_hashtableAssemblyMap.Add(sAssemblyName, tempAsm);
                                }
                                else
                                {
                                    m_hashtableAssemblyMap.Add(sAssemblyName, tempAsm);
                                }

                                // return it
                                return tempAsm;
							}
							catch (Exception) {
							// Major problem
							}
						}
					}

					catch (Exception) {
						// Major problem
					}
				}
				else
				{ // We ended up here because some other thread had executed this routine. Just return whatever is in the cache.
					return (Assembly)assemblyTarget;
				}


				// Reached when no resource matched or any step threw, which leaves the runtime to
				// report its usual load failure.
				return null;
			} // lock
		} // function...
     
		//----------------------------------------------------------------------------------------------------------------------

		private static string GetSimpleAssemblyName(string sName)
		{
			string sTmp = sName.Trim();
			int commaPos = sTmp.IndexOf(',');
			if (commaPos >= 0)
			{
				sTmp = sTmp.Substring(0, commaPos);
			}

			return sTmp;
		}

		//----------------------------------------------------------------------------------------------------------------------

		private static Hashtable m_hashtableAssemblyMap = new Hashtable();
        private static Hashtable m_hashtableEmbeddedAssemblies = new Hashtable(); // used for re-writing temp files
     
		private static bool m_fAssembliesLoaded = false;

	} // class...
} // namespace
