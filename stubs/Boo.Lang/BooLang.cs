// Stand-in for the UnityScript (Boo) runtime: 001_part imports these namespaces and uses nothing from them.
namespace Boo.Lang { }
namespace Boo.Lang.Runtime { }
