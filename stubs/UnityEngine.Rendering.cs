// Stand-in for the engine's sorting group (UnityEngine.Rendering): a higher order draws in front.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
