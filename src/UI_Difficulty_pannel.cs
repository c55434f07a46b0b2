/*
 * Rebuilds the difficulty buttons each time the panel is enabled, tracks the chosen one, and
 * starts a new game at that difficulty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Difficulty_pannel : MonoBehaviour
{
    [SerializeField] GameObject PrefabButton;
    [SerializeField] Transform MasterButton;
    
    public System.Collections.Generic.List<UI_Button_Difficulty_Selection> _instanciedButton = new();
    public UI_Button_Difficulty_Selection SelectedOption;

    void Start()
    {
    }

    private void OnEnable()
    {
        InstanceNewButton();
    }

    [EasyButtons.Button]
    public void InstanceNewButton()
    {
        // Destroy takes effect at the end of the frame, but the list is cleared at once, so only
        // new buttons are tracked.
        foreach (var button in _instanciedButton)
        {
            Destroy(button.gameObject);
        }
        _instanciedButton.Clear();

        int difficultyLock = (ProfileManager.GetDifficultyInlockLvl);
        // Buttons cover levels 1 to NumberOfDifficulties minus 1. For example, 4 difficulties with
        // unlock level 2 give levels 1 and 2 unlocked and level 3 locked.
        for (int i = 1; i < Singleton<EquilibrageManager>.Access.NumberOfDifficulties; i++)
        {
            var button = Instantiate(PrefabButton, MasterButton).GetComponent<UI_Button_Difficulty_Selection>();
            button.Initialize(i, i <= difficultyLock);
            _instanciedButton.Add(button);
        }

        // The first button becomes the default selection, so at least one button must be created.
        SelectedOption = _instanciedButton[0];
    }
    
    public void NewSelectedOption(UI_Button_Difficulty_Selection option)
    {
        foreach (var button in _instanciedButton)
        {
            button.Hightlight(false);
        }
        SelectedOption = option;
    }

    public void LaunchGame()
    {
        // Buttons start at level 1, so the list index plus one is the difficulty level.
        Singleton<DataManager>.Access.CurrentDifficultyLvl = _instanciedButton.IndexOf(SelectedOption) + 1;
        Singleton<DataManager>.Access.IsNewGame = true;
        SceneManager.LoadScene("LoadingScreen"); 
    }

    public void Back()
    {
        gameObject.SetActive(false);
    }
}
