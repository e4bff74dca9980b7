// Stands in for UnityEngine.UI (the engine's own UI, not used for drawing here): a graphic keeps its colour.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color { get; set; } = Color.white;
    }
}
