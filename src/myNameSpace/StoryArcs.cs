/*
 * Numbers the story arcs from zero to six, running from patrol to crowd flee.
 */
namespace myNameSpace
{
    using UnityEngine;
    
    
    public enum StoryArcs
    {
        PATROL = 0,
        CHASE = 1,
        SEEK = 2,
        BREAKDANCE = 3,
        PLAYERDEAD = 4,
        CROWDNORMAL = 5,
        CROWDFLEE = 6,
    }
}
