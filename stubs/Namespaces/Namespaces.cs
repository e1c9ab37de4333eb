// Stand-ins for namespaces the scripts name in using lines and use nothing from.
namespace NetcodePlus { }
namespace NetcodePlus.Equipment { }
namespace UnityEngine.Serialization { }
namespace UnityEngine.UI { }
namespace Unity.VisualScripting { }
