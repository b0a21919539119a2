/*
 * Holds one player's technology state: the owning controller, the granted skill instances split by
 * type, the unlocked building templates and the developed nodes. TechnologyTemplate nodes fill
 * these lists, and each per-type count sets where a new skill sits in the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TechnologyTree : MonoBehaviour
{
    public PlayerController selfPlayerController;
    public List<SkillTemplate> movingTypeSkillList = new List<SkillTemplate>();
    public List<SkillTemplate> exploringTypeSkillList = new List<SkillTemplate>();
    public List<SkillTemplate> attackTypeSkillList = new List<SkillTemplate>();
    public List<SkillTemplate> unitTypeSkillList = new List<SkillTemplate>();
    public List<PlanetBuildingTemplate> planetBuildingList = new List<PlanetBuildingTemplate>();
    public List<TechnologyTemplate> developedTechnologyList = new List<TechnologyTemplate>();
    private void Awake()
    {
        
    }


    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
