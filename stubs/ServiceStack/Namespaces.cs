// Stand-in for ServiceStack v3: namespaces the app imports and uses nothing from
// (a namespace exists in an assembly only through a type in it).
namespace ServiceStack { internal static class Namespace { } }
namespace ServiceStack.Common.Web { internal static class Namespace { } }
namespace ServiceStack.Service { internal static class Namespace { } }
namespace ServiceStack.ServiceInterface { internal static class Namespace { } }
namespace ServiceStack.ServiceInterface.ServiceModel { internal static class Namespace { } }
