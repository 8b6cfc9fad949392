// Stand-in for the host program's ProxyDllTemplate.tpl, which can't be had here: each member of
// the proxy class prints one line naming itself, the layout name and the version.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
  public class %SubassemblyClassName_Proxy%
  {
    public void Draw()
    {
      System.Console.WriteLine("Draw %XamlFileName_Proxy% %Version_Proxy%");
    }

    public void GetLogicalNames()
    {
      System.Console.WriteLine("GetLogicalNames %XamlFileName_Proxy% %Version_Proxy%");
    }

    public void GetInputParameters()
    {
      System.Console.WriteLine("GetInputParameters %XamlFileName_Proxy% %Version_Proxy%");
    }

    public void GetOutputParameters()
    {
      System.Console.WriteLine("GetOutputParameters %XamlFileName_Proxy% %Version_Proxy%");
    }
  }
}
