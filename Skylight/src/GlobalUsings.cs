// Qualified names the game writes without importing the parent namespace (Easing.Sine, Utilities.Singleton<T>).
global using Easing = Valnebex.Xna.Toolkit.Tweening.Easing;
global using Utilities = Valnebex.Xna.Toolkit.Utilities;
