using EasyButtons;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using System.Linq;
using System.Linq.Expressions;
using MimeRia.Room;
using UnityEngine.SceneManagement;

/// <summary>
/// Base for components whose public CustomVariableBase, Animator and Rigidbody fields are saved and
/// restored through DataManager.GenericDictionnary under keys prefixed by PersistanceID.
/// </summary>
[Serializable]
public class DataMonoBehavior : MonoBehaviour
{
    protected DataManager _refDataManager;
    /// <summary>
    /// Key prefix is the scene path plus the type name, so renaming, reparenting or reordering
    /// siblings changes the key and a saved entry is no longer found.
    /// </summary>
    public virtual string PersistanceID => GameObjectPath(transform) + GetType().ToString();

    /// <summary>
    /// Only public instance fields are found by GetFields(), so private or serialized-private
    /// fields are never saved.
    /// </summary>
    List<FieldInfo> AllCustomVariable => GetType().GetFields().ToList().FindAll(s => s.FieldType.IsSubclassOf(typeof(CustomVariableBase)));
    List<FieldInfo> AllAnimators => GetType().GetFields().ToList().FindAll(s => s.FieldType.Equals(typeof(Animator)));
    List<FieldInfo> AllRigidBody => GetType().GetFields().ToList().FindAll(s => s.FieldType.Equals(typeof(Rigidbody)));

    // Base data function

    /// <summary>
    /// Save property into the actual save
    /// </summary>
    protected void SaveProperty<T>(T property, string key)
    {
        _refDataManager.GenericDictionnary[PersistanceID + key] = property;
    }

    /// <summary>
    /// Load a simple property at the current persistanceID + key
    /// </summary>
    protected T LoadProperty<T>(string key)
    {
        // Throws if the key is absent; call SaveKeyExit first when the entry may not exist.
        return (T)_refDataManager.GenericDictionnary[PersistanceID + key];
    }

    /// <summary>
    /// verify if the key exist in the current save file
    /// </summary>
    public bool SaveKeyExit(string key)
    {
        return _refDataManager.GenericDictionnary.ContainsKey(PersistanceID + key);
    }

    /// <summary>
    /// Save enum list because serialization into file not possible with this type
    /// </summary>
    public void SaveListEnum<T>(List<T> enums, string key)
    {
        // Enums are stored as their names, so renaming an enum member breaks Enum.Parse on load
        // while reordering members does not.
        SaveProperty<List<string>>(enums.Select(elem => elem.ToString()).ToList(), key);
    }

    /// <summary>
    /// Load and convert up enum list into the simple actual save
    /// </summary>
    public List<T> LoadListEnum<T>(string key)
    {
        return LoadProperty<List<string>>(key).Select(elem =>(T)Enum.Parse(typeof(T),elem)).ToList();
    }

    /// <summary>
    /// function that return the full serailized attribut name (use for save all customVar into Class)
    /// </summary>
    public static string GetMemberName<T>(Expression<Func<T>> memberExpression)
    {
        MemberExpression expressionBody = (MemberExpression)memberExpression.Body;
        return expressionBody.Member.Name;
    }

    /// <summary>
    /// Save a list of customVariable that are attribut of the derived class
    /// </summary>
    protected void SaveSerializedField<T>(T data)
    {
        // Finds the field by reference equality with the value, so two fields holding the same
        // object resolve to the first one found.
        var attribut = GetType().GetFields().ToList().Find(s => s.GetValue(this) == (object)data).Name;
        _refDataManager.GenericDictionnary[PersistanceID + attribut] = data;
    }

    /// <summary>
    /// Load the list of the current script
    /// </summary>
    protected void LoadSerializedField<T>(ref T data)
    {
        T copyData = data;
        // Uses Equals on each field value, so a field holding null throws here.
        var attribut = GetType().GetFields().ToList().Find(s => s.GetValue(this).Equals(copyData)).Name;
        data = (T)_refDataManager.GenericDictionnary[PersistanceID + attribut];
    }

    /// <summary>
    /// Save all the CustomVariable into the class T into a list
    /// </summary>
    public void SaveCustomVarInListClass<T>(List<T> dataList)
    {
        // Keys embed the list index, e.g. prefix + "2" + "health"; reordering or resizing the list
        // between save and load remaps saved values.
        var allCustomVar = typeof(T).GetFields().ToList().FindAll(s => s.FieldType.IsSubclassOf(typeof(CustomVariableBase)));
        for (int i = 0; i < dataList.Count; i++)
        {
            for (int j = 0; j < allCustomVar.Count; j++)
            {
                ((CustomVariableBase)allCustomVar[j].GetValue(dataList[i])).Save(_refDataManager.GenericDictionnary, PersistanceID + i.ToString() + allCustomVar[j].Name);
            }
        }
    }

    /// <summary>
    /// Load all the CustomVar into the class T into the list
    /// </summary>
    public void InitializeCustomVarInListClass<T>(bool newGame, ref List<T> dataList)
    {
        // The list must have the same count and order as when it was saved; extra entries have no
        // key to load.
        var allCustomVar = typeof(T).GetFields().ToList().FindAll(s => s.FieldType.IsSubclassOf(typeof(CustomVariableBase)));
        for (int i = 0; i < dataList.Count; i++)
        {
            for (int j = 0; j < allCustomVar.Count; j++)
            {
                var custom = (CustomVariableBase)allCustomVar[j].GetValue(dataList[i]);
                if (newGame)
                {
                    //New Game initialize variable
                    custom.Initialize();
                }
                else
                {
                    //actual Game Load variable
                    custom.Load(_refDataManager.GenericDictionnary, PersistanceID + i.ToString() + allCustomVar[j].Name);
                }
            }
        }
    }

    /// <summary>
    /// Save all CustomVariable and Animator all Rigidbody(for derived classes)
    /// </summary>
    public virtual void Save(DataManager dataManager)
    {
        //save PersistanceId in order to verify presence of the current dataMonoBehavior
        dataManager.GenericDictionnary[PersistanceID] = "saved";

        // Saving all custom variable of the class
        foreach (var item in AllCustomVariable)
        {
            ((CustomVariableBase)item.GetValue(this)).Save(dataManager.GenericDictionnary, PersistanceID + item.Name);
        }

        // Saving all animator of the class
        foreach (var item in AllAnimators)
        {
            Animator anim = (Animator)item.GetValue(this);
            if (anim != null)
            {
                // Animator state is read from layer 0 only; other layers are not saved.
                _refDataManager.GenericDictionnary[PersistanceID + item.Name + "stateName"] = anim.GetCurrentAnimatorStateInfo(0).fullPathHash;
                _refDataManager.GenericDictionnary[PersistanceID + item.Name + "normalizedTime"] = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;

                foreach (var param in anim.parameters)
                {
                    switch (param.type)
                    {
                        case AnimatorControllerParameterType.Bool:
                            // SaveProperty prepends PersistanceID again, so parameter keys carry
                            // the prefix twice; LoadAnimators uses the same doubled form and must
                            // stay matched.
                            SaveProperty(anim.GetBool(param.name), PersistanceID + item.Name + "property" + param.name);
                            break;
                        case AnimatorControllerParameterType.Float:
                            SaveProperty(anim.GetFloat(param.name), PersistanceID + item.Name + "property" + param.name);
                            break;
                        case AnimatorControllerParameterType.Int:
                            SaveProperty(anim.GetInteger(param.name), PersistanceID + item.Name + "property" + param.name);
                            break;
                        // Trigger parameters fall here and are not saved.
                        default:
                            break;
                    }
                }
            }
        }

        // Saving all rigidbody of the class
        foreach (var item in AllRigidBody)
        {
            Rigidbody rb = (Rigidbody)item.GetValue(this);
            // As with animators, a null Rigidbody field is skipped here.
            if (rb != null)
                SaveProperty(rb.velocity, PersistanceID + item.Name + "rigibody_velocity");
        }
    }

    /// <summary>
    /// Initialize all CustomVariable and Load all Animator and Rigidbody (for derived classes)
    /// </summary>
    public virtual void Initialization(bool newGame, DataManager dataManager)
    {
        // For all custom variable of the class
        foreach (var item in AllCustomVariable)
        {
            var custom = (CustomVariableBase)item.GetValue(this);
            if (newGame)
            {
                //New Game initialize variable
                custom.Initialize();
            }
            else
            {
                //actual Game Load variable
                custom.Load(dataManager.GenericDictionnary, PersistanceID + item.Name);
            }
        }

        // For all animator and rigidbody
        if (!newGame)
        {
            // Animators are restored before rigidbody velocities; both read from _refDataManager,
            // which Start sets before calling Initialization.
            LoadAnimators();

            foreach (var item in AllRigidBody)
            {
                Rigidbody rb = (Rigidbody)item.GetValue(this);
                if (rb != null)
                    rb.velocity = LoadProperty<Vector3>(PersistanceID + item.Name + "rigibody_velocity");
            }
        }
    }

    public void LoadAnimators()
    {
        foreach (var item in AllAnimators)
        {
            Animator anim = (Animator)item.GetValue(this);
            if (anim != null)
            {
                int stateName = Convert.ToInt32(_refDataManager.GenericDictionnary[PersistanceID + item.Name + "stateName"]);
                float normalizedTime = Convert.ToSingle(_refDataManager.GenericDictionnary[PersistanceID + item.Name + "normalizedTime"]);

                foreach (var param in anim.parameters)
                {
                    switch (param.type)
                    {
                        case AnimatorControllerParameterType.Bool:
                            anim.SetBool(param.name, LoadProperty<bool>(PersistanceID + item.Name + "property" + param.name));
                            break;
                        case AnimatorControllerParameterType.Float:
                            anim.SetFloat(param.name, LoadProperty<float>(PersistanceID + item.Name + "property" + param.name));
                            break;
                        case AnimatorControllerParameterType.Int:
                            anim.SetInteger(param.name, LoadProperty<int>(PersistanceID + item.Name + "property" + param.name));
                            break;
                        default:
                            break;
                    }
                }

                // A zero-length crossfade jumps straight to the saved state at the saved
                // normalized time, after parameters are set.
                anim.CrossFade(stateName, 0, 0, normalizedTime);
            }
        }
    }

    #region Unity function

    public virtual void OnShutDown(bool powerValue, bool oldValue = false)
    {

    }

    protected virtual void OnEnable()
    {
        if (_refDataManager != null && !DataManager.Access.DataClass.Contains(this))
        {
            DataManager.Access.DataClass.Add(this);
            if (StationManager.Access != null)
                StationManager.Access.RefReactor.Power.RegisterEvent(OnShutDown);
        }
    }

    /// <summary>
    /// UnRegister Event at OnDisable and remove from save
    /// </summary>
    protected virtual void OnDisable()
    {
        if (StationManager.Access != null)
        {
            StationManager.Access.RefReactor.Power.UnRegisterEvent(OnShutDown);
            // Removed from DataClass only when StationManager exists; OnDestroy removes it
            // unconditionally.
            DataManager.Access.DataClass.Remove(this);
        }
    }

    /// <summary>
    /// Destroy function that remove from save and UnRegister Event
    /// </summary>
    protected virtual void OnDestroy()
    {
        DataManager.Access.DataClass.Remove(this);
        if (StationManager.Access != null)
            StationManager.Access.RefReactor.Power.UnRegisterEvent(OnShutDown);
        SceneManager.sceneLoaded -= OnSceneLoaded;
        SceneManager.sceneUnloaded -= OnSceneUnLoaded;
    }

    public virtual void Awake()
    {
    }

    /// <summary>
    /// Add into the current save field and initialize them,register reactor event
    /// </summary>
    protected virtual void Start()
    {
        // Registration happens in Start, so a component disabled before Start is never saved.
        DataManager.Access.DataClass.Add(this);
        _refDataManager = DataManager.Access;

        bool newGame = _refDataManager.IsNewGame;
        // A saved game with no PersistanceID entry means this object did not exist at save time,
        // so it is initialized as new.
        if (!newGame && !_refDataManager.GenericDictionnary.ContainsKey(PersistanceID))
        {
            //New instance of the script but not new GAme
            newGame = true;
        }

        Initialization(newGame, _refDataManager);
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.sceneUnloaded += OnSceneUnLoaded;
        // An object that starts in the Game scene came after its sceneLoaded.
        if (SceneManager.GetActiveScene().name == "Game")
            StationManager.Access.RefReactor.Power.RegisterEvent(OnShutDown);
    }

    protected virtual void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Reactor power events are registered only once the active scene is named "Game".
        if (SceneManager.GetActiveScene().name == "Game")
        {     
            StationManager.Access.RefReactor.Power.RegisterEvent(OnShutDown);
        }
    }

    protected virtual void OnSceneUnLoaded(Scene scene)
    {
        if (StationManager.Access != null)
            StationManager.Access.RefReactor.Power.UnRegisterEvent(OnShutDown);
    }

    /// <summary>
    /// Return the full unity path of the object
    /// </summary>
    protected string GameObjectPath(Transform transform)
    {
        string path = "";
        Transform currentTransform = transform;

        // The walk stops after 25 ancestors, so deeper objects get a truncated path that may
        // collide with others.
        for (int i = 0; i < 25; i++)
        {
            // The root gets no sibling index; each child gets its index, e.g. Root/Door2/Hinge0/.
            path = currentTransform.parent == null ? currentTransform.name + "/" + path : currentTransform.name + currentTransform.GetSiblingIndex() + "/" + path;

            currentTransform = currentTransform.parent;

            if (currentTransform == null)
                return path;
        }

        Debug.Log("path exeed 25 gameobj");
        return path;
    }

    #endregion
}
