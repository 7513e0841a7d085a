// Stand-in for the game's Remix options menu: options bound by key in a config holder, and the
// elements of an options tab, kept as plain data (nothing is drawn).
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Menu.Remix.MixedUI;

public class OptionInterface
{
    public ConfigHolder config = new();
    public OpTab[] Tabs;

    public virtual void Initialize() { }
}

public class ConfigHolder
{
    public readonly Dictionary<string, ConfigurableBase> configurables = [];

    public Configurable<T> Bind<T>(string key, T defaultValue, ConfigAcceptableBase accept = null)
    {
        Configurable<T> configurable = new(key, defaultValue, accept);
        configurables[key] = configurable;
        return configurable;
    }
}

public abstract class ConfigurableBase(string key)
{
    public readonly string key = key;

    // The value as text, as a saved config holds it.
    public abstract string ValueString { get; set; }
}

public class Configurable<T>(string key, T defaultValue, ConfigAcceptableBase accept) : ConfigurableBase(key)
{
    public readonly ConfigAcceptableBase accept = accept;
    T current = defaultValue;

    public T Value
    {
        get => current;
        set => current = accept == null ? value : (T)accept.Clamp(value);
    }

    public override string ValueString
    {
        get => Convert.ToString(current, CultureInfo.InvariantCulture);
        set => Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
}

public abstract class ConfigAcceptableBase
{
    public abstract object Clamp(object value);
}

public class ConfigAcceptableRange<T>(T min, T max) : ConfigAcceptableBase where T : IComparable<T>
{
    public override object Clamp(object value) => ((T)value).CompareTo(min) < 0 ? min : ((T)value).CompareTo(max) > 0 ? max : value;
}

public class UIelement
{
    public string description;
}

// An element bound to an option.
public class UIconfig(ConfigurableBase cfg) : UIelement
{
    public readonly ConfigurableBase cfg = cfg;
}

public class OpTab(OptionInterface owner, string name)
{
    public readonly string name = name;
    public readonly List<UIelement> items = [];

    public void AddItems(params UIelement[] elements) => items.AddRange(elements);
}

public class OpLabel(float x, float y, string text, bool bigText = false) : UIelement
{
    public readonly string text = text;
}

public class OpUpdown(Configurable<float> config, Vector2 pos, float sizeX, byte decimalNum) : UIconfig(config)
{
    public readonly byte decimalNum = decimalNum;
}

public class OpCheckBox(Configurable<bool> config, Vector2 pos) : UIconfig(config);
