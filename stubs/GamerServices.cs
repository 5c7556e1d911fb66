// Stand-in for XNA's GamerServices (Xbox LIVE sign-in), which MonoGame does not ship.
// The game's files only import this namespace, so it is empty.
namespace Microsoft.Xna.Framework.GamerServices { }
