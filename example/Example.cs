// Stands in for the host program: creates the subassembly by name, as the host does, and calls
// each member named on the command line in turn.
namespace Example
{
  class Program
  {
    static void Main(string[] args)
    {
      var type = System.Type.GetType("Subassembly.CH_DE_Schalenstein_V2020, CH_DE_Schalenstein_V2020", true);
      var subassembly = System.Activator.CreateInstance(type);
      foreach (var member in args)
        type.GetMethod(member).Invoke(subassembly, null);
    }
  }
}
