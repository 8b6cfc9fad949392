/*
 * Forwards four parameterless calls by reflection to one shared object whose type is loaded from a
 * library beside the executing assembly. On first use of the class, the static constructor
 * rebuilds that library if it is missing or older than a template beside the application
 * executable. It fills three placeholders in the template, compiles the result, then loads the
 * library. The static constructor runs once, so every instance of this class drives the same proxy
 * object.
 */
using System;

namespace Subassembly
{
  class CH_DE_Schalenstein_V2020
  {
    /// <summary>
    /// The single object the four forwarding methods invoke on; it stays null until
    /// InitializeMethods succeeds.
    /// </summary>
    static System.Object _subassemblyProxy;
    static System.Reflection.MethodInfo _DrawMethod;
    static System.Reflection.MethodInfo _GetLogicalNamesMethod;
    static System.Reflection.MethodInfo _GetInputParametersMethod;
    static System.Reflection.MethodInfo _GetOutputParametersMethod;

    static CH_DE_Schalenstein_V2020()
    {
      _subassemblyProxy = null;
      _DrawMethod = null;
      _GetLogicalNamesMethod = null;
      _GetInputParametersMethod = null;
      _GetOutputParametersMethod = null;
      var subassemblyDllFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
          "9d554fe267c049e095222c796f640498_Proxy.dll");
      string templateFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "ProxyDllTemplate.tpl");
      // If the library is missing and the template is missing too, the rebuild path reads the
      // template and throws.
      bool needRegenerate = false;
      if (!System.IO.File.Exists(subassemblyDllFile))
      {
        needRegenerate = true;
      }
      else
      {
        if (System.IO.File.Exists(templateFile))
        {
          // A library written earlier than the template is rebuilt; equal timestamps keep the
          // existing library.
          if (System.IO.File.GetLastWriteTime(subassemblyDllFile) < System.IO.File.GetLastWriteTime(templateFile))
            needRegenerate = true;
        }
        else
        {
          // With the library present but no template, the present library is loaded as it is.
        }
      }
      if (needRegenerate)
      {
        var sourceCodeTemplete = System.IO.File.ReadAllText(templateFile);
        var sourceCodes = sourceCodeTemplete.Replace("%SubassemblyClassName_Proxy%", "CH_DE_Schalenstein_V2020");
        sourceCodes = sourceCodes.Replace("%XamlFileName_Proxy%", "9d554fe267c049e095222c796f640498");
        sourceCodes = sourceCodes.Replace("%Version_Proxy%", "13.0.613.0");
        string[] assembliesReferenced = { "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
        // The stale library is removed before compiling so the output path is free for the new
        // one.
        if (System.IO.File.Exists(subassemblyDllFile))
          System.IO.File.Delete(subassemblyDllFile);
        CompileCodes(sourceCodes, assembliesReferenced, subassemblyDllFile);
      }
      InitializeMethods(subassemblyDllFile);
    }

    static void InitializeMethods(string dllFile)
    {
      // Any load, lookup or construction failure is thrown on, naming the library.
      try
      {
        var dll = System.Reflection.Assembly.LoadFrom(dllFile);
        // Passing true makes a missing type throw instead of returning null, so the catch below
        // reports it.
        var type = dll.GetType("Autodesk.SubassemblyComposer.CivilRuntime.CH_DE_Schalenstein_V2020", true);
        _DrawMethod = type.GetMethod("Draw");
        _GetLogicalNamesMethod = type.GetMethod("GetLogicalNames");
        _GetInputParametersMethod = type.GetMethod("GetInputParameters");
        _GetOutputParametersMethod = type.GetMethod("GetOutputParameters");
        _subassemblyProxy = System.Activator.CreateInstance(type);
      }
      catch (System.Exception e)
      {
        throw new System.ApplicationException("Failed to load the proxy library " + dllFile, e);
      }
    }

    static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
    {
      // The third argument requests debug information alongside the library written to
      // outputDLLPath.
      System.CodeDom.Compiler.CompilerParameters parameters = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
      parameters.GenerateExecutable = false;
      using (Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
      {
        System.CodeDom.Compiler.CompilerResults results = provider.CompileAssemblyFromSource(parameters, new string[] { sourceCodes });
        // An exception thrown here escapes the static constructor as a
        // TypeInitializationException, leaving the class unusable for the rest of the process.
        if (results.Errors.HasErrors)
          throw new System.ApplicationException("Failed to compile assembly from source!" + results.Errors.ToString());
      }
    }
    /// <summary>
    /// No arguments are passed and any return value is discarded, so each target method must take
    /// no parameters.
    /// </summary>
    public void Draw()
    {
      _DrawMethod.Invoke(_subassemblyProxy, null);
    }
    public void GetLogicalNames()
    {
      _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
    }

    public void GetOutputParameters()
    {
      _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
    }

    public void GetInputParameters()
    {
      _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
    }
  }
}
