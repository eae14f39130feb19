// Namespaces that the files import but in which this library needs no type: declared so that the imports resolve.
namespace Us.Standard.UsTools.Basic { }
namespace Us.Standard.UsTools.Core { }
namespace Us.Standard.UsTools.UsFile { }
namespace Us.Core.FrameWork.UsTools.WebMVC { }
namespace Us.Core.FrameWork.Utils.DBProp { }
