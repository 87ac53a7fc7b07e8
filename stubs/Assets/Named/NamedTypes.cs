// Stand-ins for third-party asset types that src/ only names: behaviour objects and events,
// the interaction handler of the IK asset, the particle effects' scripts and the outline effect.
using UnityEngine;

public class BehaviorObject { }

public class BehaviorEvent { }

public class CrossfadeInteractionHandler : MonoBehaviour { }

namespace RootMotion.FinalIK
{
    public class InteractionObject : MonoBehaviour { }
}

namespace DigitalRuby.PyroParticles
{
    public class FireProjectileScript : MonoBehaviour { }

    public class MeteorSwarmScript : MonoBehaviour { }
}

namespace cakeslice
{
    /// <summary>Outline effect: draws nothing, keeps the colour index it is given.</summary>
    public class Outline : MonoBehaviour
    {
        public int color;
    }
}
