/*
 * Maps names during binary deserialization. Type names containing "StudioVoICE" or "XStudioSinger"
 * are rewritten into the SingingTool.Model namespace. A matching assembly name becomes
 * SingingTool.Library for types already named under SingingTool.Library, or this executing
 * assembly for any other type. Type.GetType then resolves the rewritten pair.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace SingingTool.Model
{
    internal sealed class AssemblyChangedDeserializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (var item in new string[] { "StudioVoICE", "XStudioSinger" })
            {
                if (assemblyName.Contains(item))
                {
                    if (typeName.StartsWith("SingingTool.Library"))
                    {
                        assemblyName = assemblyName.Replace(item, "SingingTool.Library");
                    }
                    else
                    {
                        assemblyName = Assembly.GetExecutingAssembly().FullName;
                    }
                    break;
                }
            }
            typeName = typeName.Replace("StudioVoICE", "SingingTool.Model");
            typeName = typeName.Replace("XStudioSinger", "SingingTool.Model");
            // Type.GetType returns null when the rewritten pair cannot be resolved.
            return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
