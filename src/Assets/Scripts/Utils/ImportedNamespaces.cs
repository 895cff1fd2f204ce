namespace DalraTorCore.SaveLoadSystem { }

namespace DesignPattern { }

namespace Support.UI { }

namespace Support.Sound { }
