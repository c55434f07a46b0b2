/*
 * Typed value containers that fire a change callback with the new and old values and can write
 * themselves to and read themselves from a shared string-keyed dictionary under a caller-given id.
 * Value, Set, Load and RefreshEvent all notify through OnChanged, while SetWithoutEvent and the
 * vector and quaternion loads write the field silently. Initialize copies the inspector-set
 * initial value into the live value, and subclasses add numeric helpers or split a composite value
 * into per-component keys.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;

// Dans cette version abstraite alors il faudra préciser à chaque fois si le customvariable nous sert pour toutes ses propriétés héritées.
[Serializable]
public abstract class CustomVariableBase
{
    public abstract void Save(Dictionary<string, object> dico, string id);
    public abstract void Load(Dictionary<string, object> dico, string id);
    public abstract void Initialize();
}

/// <summary>
/// Holds the live value and an initial value; both are serialized fields, so either can be set in
/// the inspector.
/// </summary>
[Serializable]
public class CustomVariable<T> : CustomVariableBase
{
    [SerializeField] protected T _value;
    [SerializeField] protected T _initialValue;
    /// <summary>
    /// Handlers receive the value just written first and the value it replaced second.
    /// </summary>
    public delegate void VariableChanged(T newValue = default(T), T oldValue = default(T));
    public VariableChanged OnChanged;
    public virtual T Value
    {
        get { return _value; }
        // Notifies on every write, even when the new value equals the old one.
        set
        {
            var tempValue = _value;
            this._value = value;
            OnChanged?.Invoke(value, tempValue);
        }
    }
    public T InitialValue
    {
        get { return _initialValue; }
        set { _initialValue = value; }
    }

    public T Get()
    {
        return _value;
    }

    public void Set(T value)
    {
        var tempValue = _value;
        this._value = value;
        OnChanged?.Invoke(value, tempValue);
    }

    protected CustomVariable(T value)
    {
        this._value = value;
    }

    public override void Initialize()
    {
        // For a value type such as bool or float the check is always true, so the copy always
        // happens; only a reference-type initial value that is null leaves the current value in
        // place.
        if(_initialValue != null)
        {
            _value = _initialValue;
        }
    }

    public void SetWithoutEvent(T newValue)
    {
        _value = newValue;
    }

    /// <summary>
    /// Skips the add when a delegate equal to the given one is already in the invocation list,
    /// which for delegates means the same method on the same target, so registering the same
    /// handler twice calls it only once.
    /// </summary>
    public void RegisterEvent(VariableChanged onChanged)
    {
        if (OnChanged != null)
        {
            foreach (var d in OnChanged.GetInvocationList())
            {
                if (d.Equals(onChanged))
                {
                    return;
                }
            }
            OnChanged += onChanged;
        }
        else { OnChanged += onChanged; }
    }
    public void UnRegisterEvent(VariableChanged onChanged)
    {
        OnChanged -= onChanged;
    }
    #region Save/Load
    public override void Save(Dictionary<string, object> dico, string id)
    {
        dico[id] = _value;
    }

    /// <summary>
    /// The cast needs the stored object to already be exactly a T; the numeric and bool subclasses
    /// override this to convert instead.
    /// </summary>
    public override void Load(Dictionary<string, object> dico, string id)
    {
        Set((T)dico[id]);
    }
    #endregion

    public void LogRegisteredMethods()
    {
        if (OnChanged != null)
        {
            foreach (var d in OnChanged.GetInvocationList())
            {
                Debug.Log(d.Method.Name);
            }
        }
        else { Debug.Log("aucune méthode enregistrée"); }
    }

    /// <summary>
    /// Passes the current value as both new and old, so handlers can redraw without a real change.
    /// </summary>
    public void RefreshEvent()
    {
        OnChanged?.Invoke(_value, _value);
    }
}

[Serializable]
public class CustomBool : CustomVariable<bool>
{
    public CustomBool(bool value = false) : base(value)
    {
    }
    public void Revert()
    {
        Set(!_value);
    }
    /// <summary>
    /// Convert.ToBoolean accepts any convertible stored value rather than only a boxed bool.
    /// </summary>
    public override void Load(Dictionary<string, object> dico, string id)
    {
        Set(Convert.ToBoolean(dico[id]));
    }
}
[Serializable]
public class CustomFloat : CustomVariable<float>
{ 
    public CustomFloat(float value) : base(value)
    {
    }
    public void Add(float value)
    {
        Set(_value + value);
    }
    /// <summary>
    /// Adds then clamps to the bounds before notifying with the clamped result, e.g. 95 plus 10
    /// with max 100 becomes 100 and fires (100, 95); max is applied before min, so if min exceeds
    /// max the value ends at min.
    /// </summary>
    public void AddWithBorn(float value, float min = 0, float max = 100)
    {
        var tempValue = _value;
        this._value += value; 
        if (_value > max)
        {
            _value = max;
        }
        if(_value < min)
        {
            _value = min;
        }
        OnChanged?.Invoke(_value, tempValue);
    }
    public override void Load(Dictionary<string, object> dico, string id)
    {
        Set(Convert.ToSingle(dico[id]));
    }
}
[Serializable]
public class CustomInt : CustomVariable<int>
{
    public CustomInt(int value) : base(value)
    {
    }
    public override void Load(Dictionary<string, object> dico, string id)
    {
        Set(Convert.ToInt32(dico[id]));
    }
}
[Serializable]
public class CustomString : CustomVariable<string>
{
    public CustomString(string value) : base(value)
    {
    }
}
[Serializable]
public class CustomVec3 : CustomVariable<Vector3>
{
    public CustomVec3(Vector3 value) : base(value)
    {
    }
    /// <summary>
    /// Writes three keys by appending X, Y and Z to the id, so id "pos" fills "posX", "posY" and
    /// "posZ"; Load reads the same keys back.
    /// </summary>
    public override void Save(Dictionary<string, object> dico, string id)
    {
        dico[id + "X"] = _value.x;
        dico[id + "Y"] = _value.y;
        dico[id + "Z"] = _value.z;
    }

    public override void Load(Dictionary<string, object> dico, string id)
    {
        // Assigns the field directly, so no OnChanged handler runs on load.
        _value = new Vector3(Convert.ToSingle(dico[id + "X"]), Convert.ToSingle(dico[id + "Y"]), Convert.ToSingle(dico[id + "Z"]));
    }
}

[Serializable]
public class CustomQuaternion : CustomVariable<Quaternion>
{
    public CustomQuaternion(Quaternion value) : base(value)
    {
    }
    /// <summary>
    /// Stores the four components under the id suffixed with X, Y, Z and W; Load rebuilds the
    /// quaternion from the same keys without notifying.
    /// </summary>
    public override void Save(Dictionary<string, object> dico, string id)
    {
        dico[id + "X"] = _value.x;
        dico[id + "Y"] = _value.y;
        dico[id + "Z"] = _value.z;
        dico[id + "W"] = _value.w;

    }

    public override void Load(Dictionary<string, object> dico, string id)
    {
        _value = new Quaternion(Convert.ToSingle(dico[id + "X"]), Convert.ToSingle(dico[id + "Y"]), Convert.ToSingle(dico[id + "Z"]), Convert.ToSingle(dico[id + "W"]));
    }
}




/// <summary>
/// A base value with flat and percent bonuses that has no save, load or initialize behavior of its
/// own.
/// </summary>
[Serializable]
public class CustomBuffedFloat : CustomVariableBase
{
    public float InitialValue;
    [ReadOnly] public float PercentBonus;
    [ReadOnly] public float FlatBonus;

    public float BuffedValue
    {
        get
        {
            // The flat bonus is added before the percentage applies, e.g. initial 10, flat 2,
            // percent 50 gives (10 + 2) × 1.5 = 18.
            return (InitialValue + FlatBonus) * (1 + PercentBonus / 100);
        }
    }

    public override void Save(Dictionary<string, object> dico, string id) { }
    public override void Load(Dictionary<string, object> dico, string id) { }
    public override void Initialize() { }
}

public class CustomListFloat : CustomVariable<List<float>>
{

    protected CustomListFloat(List<float> value) : base(value)
    {
        
    }


}
