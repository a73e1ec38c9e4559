/*
 * Runs a door keypad: LockButton presses enter digits through OnButtonClicked, the entry is shown
 * in a Text, and at four characters a coroutine compares it with the door's code. Only the Active
 * state accepts presses; Blocked and Open disable the buttons and show fixed messages. A correct
 * code sets Open and notifies the RoomDoor. A wrong one shows a red message, then clears the entry
 * and re-enables input. Initialize starts the lock Blocked.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DoorLock : MonoBehaviour
{
    public enum DoorLockState
    {
        Blocked,
        Active,
        Open
    }

    private const int MaxCodeLenght = 4;

    [SerializeField] private Text _currentCodeText;
    [SerializeField] private LockButton[] _buttons;
    [SerializeField] private AudioSource _buttonsSource;
    [SerializeField] private AudioClip _buttonSound;

    private RoomDoor _door;
    private string _currentEnteredCode;
    private DoorLockState _currentState;

    public void Initialize(RoomDoor door)
    {
        _door = door;
        InitializeButtons();
        SetLockState(DoorLockState.Blocked);
    }

    public void OnButtonClicked(string num)
    {
        // Presses outside the Active state are dropped before any sound plays.
        if (_currentState != DoorLockState.Active) return;

        _buttonsSource.PlayOneShot(_buttonSound);
        TryAddCode(num);
    }

    private void InitializeButtons()
    {
        foreach (LockButton button in _buttons)
        {
            button.Initialize(this);
        }
    }

    private void ToggleButtonsActivation(bool value)
    {
        foreach (LockButton button in _buttons)
        {
            button.ToggleActivation(value);
        }
    }

    private void TryAddCode(string num)
    {
        // The guard reads the displayed text length: if four or more characters are shown, the
        // press clears the entry instead of adding a digit.
        if (_currentCodeText.text.Length >= MaxCodeLenght)
        {
            ClearCode();
            return;
        }

        _currentEnteredCode += num;
        UpdateCodeText();
        CheckCode();
    }

    private void CheckCode()
    {
        // Only an exact length of four starts the check; for example, pressing 1, 2, 3, 4 starts
        // the coroutine on the fourth press.
        if (_currentEnteredCode.Length == MaxCodeLenght)
        {
            StartCoroutine(CheckCodeRoutine());
        }
    }

    private void OnCorrectCodeEntered()
    {
        SetLockState(DoorLockState.Open);
        _door.OnCorrectCodeEntered();
    }

    private void OnIncorrectCodeEntered()
    {
        _currentCodeText.color = Color.red;
        _currentCodeText.text = "Не верный код";
    }

    private void UpdateCodeText()
    {
        _currentCodeText.text = _currentEnteredCode;
    }

    private void ClearCode()
    {
        _currentEnteredCode = "";
        _currentCodeText.color = Color.green;
        UpdateCodeText();
    }

    public void SetLockState(DoorLockState newState)
    {
        _currentState = newState;

        switch (_currentState)
        {
            case DoorLockState.Blocked:
                _currentCodeText.color = Color.yellow;
                _currentCodeText.text = "Заблокировано";
                ToggleButtonsActivation(false);
                break;
            case DoorLockState.Active:
                _currentCodeText.color = Color.green;
                _currentCodeText.text = "";
                ToggleButtonsActivation(true);
                break;
            case DoorLockState.Open:
                _currentCodeText.color = Color.green;
                _currentCodeText.text = "Проход открыт";
                ToggleButtonsActivation(false);
                break;
        }
    }

    private IEnumerator CheckCodeRoutine()
    {
        // Buttons stay disabled for the whole check, so no digit can be added while the result is
        // pending.
        ToggleButtonsActivation(false);

        // The comparison happens at once; the one-second wait only delays showing the result.
        if (_currentEnteredCode == _door.DoorCode)
        {
            yield return new WaitForSecondsRealtime(1f);
            OnCorrectCodeEntered();
        }
        else
        {
            yield return new WaitForSecondsRealtime(1f);
            OnIncorrectCodeEntered();

            // The failure message stays for three seconds before the entry resets to empty green
            // text and input returns.
            yield return new WaitForSecondsRealtime(3f);
            ClearCode();
            ToggleButtonsActivation(true);
        }
    }
}
