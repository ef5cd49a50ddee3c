/*
 * Finds architecture-specific plugin DLLs in the Plugins folder, keeps only those listed in a
 * remote Plugins.xml, and loads them by reflection to call Plugin.Main.onLoad. Load fills
 * dllFileNames and has to run before Install, which reads that array.
 */
using System;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Collections.Generic;
using System.Xml.Linq;
using Launcher.Src.Utils.XmlParser;

namespace Launcher.Src
{
    static class Plugins
    {
        public static string folder = Config.LocalPath + "Plugins";
        public static string[] dllFileNames = { };

        /// <summary>
        /// The array is only replaced when the folder holds at least one .dll; otherwise it keeps
        /// its previous value, which starts out empty. For example, a folder with a.dll and b64.dll
        /// on 64-bit Windows yields just the full path of b64.dll.
        /// </summary>
        public static void Load()
        {

            DirectoryInfo dInfo   = new DirectoryInfo(folder);
            if (Directory.Exists(folder)) { 
                FileInfo[]    files   = dInfo.GetFiles("*.dll");

                foreach (FileInfo file in files)
                {
                    if(Environment.Is64BitOperatingSystem)
                        dllFileNames = Directory.GetFiles(folder, "*64.dll");
                    else
                        dllFileNames = Directory.GetFiles(folder, "*86.dll");
                }
            }
        }

        /// <summary>
        /// Fetches Plugins.xml again for every DLL checked. The file element must exactly match the
        /// DLL's file name without its folder.
        /// </summary>
        public static bool isDllRegistered(string dllName)
        {
            var isRegistered = false;

            string url = "http://launcher.updates.example/Settings/Plugins.xml?";
            Guid random = Guid.NewGuid();

            XmlParser xmlParser = new XmlParser(url + random);

            foreach (XElement xmlElement in xmlParser.XmlFile.Descendants("Plugin"))
            {
                if (xmlElement.Element("file").Value == Path.GetFileName(dllName))
                {
                    isRegistered = true;
                    break;
                }
            }

            return isRegistered;
        }

        public static void Install()
        {
            ICollection<Assembly> assemblies = new List<Assembly>(dllFileNames.Length);
  
            foreach (string dllFile in dllFileNames)
            {
                // DLLs not listed remotely are skipped before any assembly is loaded.
                if(!isDllRegistered(dllFile))
                {
                    continue;
                }

                AssemblyName an = AssemblyName.GetAssemblyName(dllFile);
                Assembly assembly = Assembly.LoadFrom(dllFile);

                assemblies.Add(assembly);

                Type type = assembly.GetType("Plugin.Main");

                string functionName = "onLoad";

                if (type != null)
                {
                    MethodInfo methodInfo = type.GetMethod(functionName);
                    if (methodInfo != null)
                    {
                        ParameterInfo[] parameters = methodInfo.GetParameters();
                        // Activator needs a public parameterless constructor on Plugin.Main. An
                        // onLoad with parameters is called with a single empty string, so it must
                        // take exactly one argument that accepts a string, or Invoke throws.
                        object classInstance = Activator.CreateInstance(type, null);
                        if (parameters.Length == 0)
                        {
                            methodInfo.Invoke(classInstance, null);
                        }
                        else
                        {
                            object[] parametersArray = new object[] { "" }; 

                            methodInfo.Invoke(classInstance, parametersArray);
                        }
                    }
                }
            }
        }
    }
}
