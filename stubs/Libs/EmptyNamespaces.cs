// Stand-in for outside namespaces that src/ imports but uses nothing from: one placeholder type each, so the usings compile.
namespace BestHTTP.JSON { internal class Placeholder { } }
namespace BestHTTP.Cookies { internal class Placeholder { } }
namespace BestHTTP.SocketIO3 { internal class Placeholder { } }
namespace SimpleJSON { internal class Placeholder { } }
namespace DG.Tweening { internal class Placeholder { } }
namespace UnityEngine.Networking { internal class Placeholder { } }
namespace UnityEngine.Video { internal class Placeholder { } }
namespace UnityEngine.U2D { internal class Placeholder { } }
namespace UnityEngine.Audio { internal class Placeholder { } }
namespace UnityEngine.Assertions { internal class Placeholder { } }
