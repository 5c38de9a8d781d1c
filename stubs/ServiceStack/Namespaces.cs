// Stand-in for ServiceStack v3: namespaces the app imports and uses nothing from.
namespace ServiceStack.Common.Web { }
namespace ServiceStack.Service { }
namespace ServiceStack.ServiceInterface { }
namespace ServiceStack.ServiceInterface.ServiceModel { }
