// Stand-in for HOTween, SimpleJSON and Prime31: src/ only names their namespaces in `using` lines, so each namespace just exists (one internal type keeps it in the assembly).
namespace Holoville.HOTween { class Namespace { } }
namespace SimpleJSON { class Namespace { } }
namespace Prime31 { class Namespace { } }
