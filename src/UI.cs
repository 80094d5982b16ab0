// ProfileMenu.cs and AudioSettingsMenu.cs import this namespace but use nothing from it. An empty
// declaration is enough for the using directive to compile. It must not declare types named like
// UnityEngine.UI ones (Slider, Image, Button), which would make those names ambiguous.
namespace UI
{
}
