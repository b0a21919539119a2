/*
 * A node in a player's technology tree. On Start it finds its parent TechnologyTree and colours
 * itself green (developed), blue (all prerequisites developed) or red (locked). Releasing the
 * pointer on an available node marks it developed. Development adds the node's skill prefabs to
 * the player's skill panel, records the node and its building templates in the tree, and rechecks
 * every successor node. That recheck lets a chain of pre-developed nodes cascade from the first
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TechnologyTemplate : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public TechnologyTree selfTechnologyTree;
    public List<TechnologyTemplate> preTechnologyList, postTechnologyList;
    public List<SkillTemplate> getSkillList;
    public List<PlanetBuildingTemplate> getPlanetBuildingList;
    public bool isDeveloped;
    void Start()
    {
        // The node must be a direct child of the TechnologyTree object, and the tree's player
        // controller must already be set, because CheckCondition may develop the node right away.
        selfTechnologyTree = transform.parent.GetComponent<TechnologyTree>();
        CheckCondition();
    }

    void Update()
    {
        
    }
    public void AddTechnology()
    {
        // Each skill is placed in a row by type, 200 units apart, at y 0, -200, -400 or -600. The
        // index is the list count before adding, so a third Attack skill lands at (400, -400).
        foreach (var skillTemplate in getSkillList)
        {
            var objectLocation = Vector3.zero;
            var skillTemplateInstantiate = Instantiate(skillTemplate, selfTechnologyTree.selfPlayerController.skillPanelContent.transform);
            skillTemplateInstantiate.selfPlayerController = selfTechnologyTree.selfPlayerController;
            switch (skillTemplate.skillType)
            {
                case SkillTemplate.SkillType.Moving:
                    objectLocation = new Vector3(200 * selfTechnologyTree.movingTypeSkillList.Count, 0, 0);
                    selfTechnologyTree.movingTypeSkillList.Add(skillTemplateInstantiate);
                    break;
                case SkillTemplate.SkillType.Exploring:
                    objectLocation = new Vector3(200 * selfTechnologyTree.exploringTypeSkillList.Count, -200, 0);
                    selfTechnologyTree.exploringTypeSkillList.Add(skillTemplateInstantiate);
                    break;
                case SkillTemplate.SkillType.Attack:
                    objectLocation = new Vector3(200 * selfTechnologyTree.attackTypeSkillList.Count, -400, 0);
                    selfTechnologyTree.attackTypeSkillList.Add(skillTemplateInstantiate);
                    break;
                case SkillTemplate.SkillType.Unit:
                    objectLocation = new Vector3(200 * selfTechnologyTree.unitTypeSkillList.Count, -600, 0);
                    selfTechnologyTree.unitTypeSkillList.Add(skillTemplateInstantiate);
                    break;
            }
            // The offset is added to the prefab's own local position after parenting, not assigned
            // over it.
            skillTemplateInstantiate.transform.localPosition += objectLocation;
        }
        // The Contains check keeps the node listed once even if AddTechnology runs again. The
        // skill and building loops have no such check.
        if (!selfTechnologyTree.developedTechnologyList.Contains(this))
        {
            selfTechnologyTree.developedTechnologyList.Add(this);
        }
        foreach (var buildingTemplate in getPlanetBuildingList)
        {
            selfTechnologyTree.planetBuildingList.Add(buildingTemplate);
        }
        foreach (var postTechnology in postTechnologyList)
        {
            postTechnology.CheckCondition();
        }
    }

    /// <summary>
    /// A node with no prerequisites is blue, since All on an empty list is true. The colour check
    /// reads each prerequisite's isDeveloped flag, while OnPointerUp checks the tree's developed
    /// list.
    /// </summary>
    public void CheckCondition()
    {
        if (isDeveloped)
        {
            GetComponent<Image>().color = Color.green;
            AddTechnology();
        }
        else if(preTechnologyList.All(n => n.isDeveloped))
        {
            GetComponent<Image>().color = Color.blue;
        }
        else
        {
            GetComponent<Image>().color = Color.red;
        }
    }
    public void OnPointerDown(PointerEventData eventData)
    {

    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isDeveloped)
        {
            // A node with no prerequisites can always be developed on release.
            if (preTechnologyList.Count == 0 || preTechnologyList.All(n => selfTechnologyTree.developedTechnologyList.Contains(n)))
            {
                isDeveloped = true;
                CheckCondition();
            }
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {

    }
    public void OnPointerExit(PointerEventData eventData)
    {
        
    }
}
