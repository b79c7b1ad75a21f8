// Namespaces that the game's files import but that hold no types of their own.
namespace Valnebex.Xna.Toolkit.Graphics { }
namespace Valnebex.Xna.Toolkit.Screens { }
namespace Valnebex.Xna.Toolkit.Management { }
namespace Valnebex.Xna.Toolkit.Tweening.BuiltIn { }
namespace Valnebex.Xna.Toolkit.Audio { }
