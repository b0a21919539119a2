/*
 * An asset, creatable from the editor menu, that groups two lists of planet building templates, a
 * technology tree and an optional additional civilization.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Civilization", menuName = "ScriptableObjects/Civilization")]
public class Civilization : ScriptableObject
{
    public Civilization additionalCivilization;
    public List<PlanetBuildingTemplate> civilizationPlanetBuildingTypeSkill;
    public List<PlanetBuildingTemplate> planetBuildingTypeSkill;
    public TechnologyTree selfTechnologyTree;

    public void OnEnable()
    {
        if (additionalCivilization)
        {

        }

    }
}
