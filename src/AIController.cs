/*
 * Runs a computer player's skills by animation state. On the owning client, Start plays the idle
 * state when the owner is not a Photon Player. AIIdle fires every exploring skill and AIWarning
 * fires every attack skill in the technology tree, each through OnAIPointerUpSkill.
 */
using UnityEngine;
using Photon.Pun;
using ExitGames.Client.Photon;
using Photon.Realtime;

public class AIController : MonoBehaviourPunCallbacks
{
    public PlayerController selfPlayerController;
    public Animator animator;
    public CharacterController targetCharacter;
    
    void Start()
    {
        if(!photonView.IsMine)
        { return; }
        // selfPlayer holds either a Photon Player or, for computer players, a string label, so
        // this type test separates human owners from AI owners.
        if (!(selfPlayerController.selfPlayer is Player))
        {
            animator.Play("AIIdle");
        }
        
        
    }

    void Update()
    {

    }
    public void AIIdle()
    {
        foreach (SkillTemplate skill in selfPlayerController.selfTechnologyTree.exploringTypeSkillList)
        {
            skill.OnAIPointerUpSkill();
        }
    }
    public void AIWarning()
    {
        foreach (SkillTemplate skill in selfPlayerController.selfTechnologyTree.attackTypeSkillList)
        {
            skill.OnAIPointerUpSkill();
        }
    }
    
    
}
