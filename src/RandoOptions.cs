/*
 * Defines the mod's three settings for the Remix menu and lays them out on one tab.
 */
using Menu.Remix.MixedUI;

namespace ItemRandomizer;
public class RandoOptions : OptionInterface
{
    /// <summary>
    /// Chance, from 0 to 1 with default 0, that RandomItemType throws back a non-weapon pick and
    /// draws again; at 0 picks are unweighted.
    /// </summary>
    public readonly Configurable<float> WeaponWeight;
    public readonly Configurable<bool> RandomizeShelters;
    /// <summary>
    /// On by default; allows random key items, random pearl types and replacement of the
    /// HardmodeStart and cutscene stomach items.
    /// </summary>
    public readonly Configurable<bool> KeyItemRandom;

    UIelement[] elements;

    public RandoOptions()
    {
        WeaponWeight = config.Bind("WeaponWeight", 0f, new ConfigAcceptableRange<float>(0, 1));
        // True randomizes shelter items; saved settings keep this key.
        RandomizeShelters = config.Bind("ShelterProtection", false);
        KeyItemRandom = config.Bind("KeyItemRandom", true);
    }

    public override void Initialize()
    {
        base.Initialize();

        OpTab tab = new(this, "Config");
        Tabs = [tab];

        // Elements run top-down from y 550 to 320, each label placed just above its control.
        elements =
            [
                new OpLabel(10f, 550f, "Rando Config", bigText: true),
                new OpLabel(10f, 520f, "Weapon bias"),
                new OpUpdown(WeaponWeight, new UnityEngine.Vector2(10f, 480f), 100, 2)
                { description = "Specifies how often weapons appear compared to other items" },
                new OpLabel(10f, 440, "Randomize in shelters"),
                new OpCheckBox(RandomizeShelters, new UnityEngine.Vector2(10f, 400))
                { description = "Whether to randomize items in shelters", },
                new OpLabel(10f, 360, "Randomize key items"),
                new OpCheckBox(KeyItemRandom, new UnityEngine.Vector2(10f, 320))
                { description = "Whether to randomize key items, such as the green neuron, or spearmaster's pearl" }
            ];

        tab.AddItems(elements);
    }
}
