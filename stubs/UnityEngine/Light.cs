// Stand-in for the Unity engine's Light component: it lights nothing; only its enabled switch
// (from Behaviour) is used. Written for this project.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
    }
}
