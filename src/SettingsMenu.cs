/*
 * Runs a keyboard-driven settings menu as a stack of Content pages, where the last entry of
 * _menuContent is the page in use. Escape opens the panel, closes the panel when only the root
 * page is left, or otherwise pops the top page; OpenContent pushes a page. While the menu is open,
 * Update blinks the selected button and moves the selection with the arrow keys. It fires the
 * selected button on Return and scrolls both the page list and the page to follow the selection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SettingsMenu : MonoBehaviour
{
    [SerializeField]
    float _blinkerSpeed = 8f;
    [SerializeField]
    GameObject _settingsPanel;
    [SerializeField]
    ColorTinter _settingsInfo;
    [SerializeField]
    List<Content> _menuContent;
    [SerializeField]
    ScrollList _scrollList;
    [SerializeField]
    Color _blinkerColor;
    bool _settingsOpen = false;
    int _buttonIndex = 0;
    int _currentMenuContent = 0;

    void Update()
    {
        // Recomputed every frame, so a page pushed or popped by a click becomes the current page
        // on the next frame.
        _currentMenuContent = _menuContent.Count - 1;
        if (_settingsOpen)
        {
            // The sine swings between -1 and 1 and Tint's Lerp clamps it, so the button blinks
            // toward _blinkerColor during the positive half.
            _menuContent[_currentMenuContent].Buttons[_buttonIndex].ColorTinter.Tint(_blinkerColor, Mathf.Sin(Time.time * _blinkerSpeed));

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                // The old button is restored before the index moves; otherwise it would keep its
                // last blink color.
                ResetButtonTint();
                _buttonIndex += 1;
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                ResetButtonTint();
                _buttonIndex -= 1;
            }

            // Clamping after the move stops the selection at the ends instead of wrapping: Up at
            // index 0 stays 0.
            _buttonIndex = Mathf.Clamp(_buttonIndex, 0, _menuContent[_currentMenuContent].Buttons.Count - 1);

            if (Input.GetKeyDown(KeyCode.Return))
            {
                this._menuContent[_currentMenuContent].Buttons[_buttonIndex].DoOnClickEvent();
            }
            _scrollList.ScrollToElement_Update(_currentMenuContent, _menuContent.Count);
            _menuContent[_currentMenuContent].ScrollList.ScrollToElement_Update(_buttonIndex);
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Escape();
        }
    }

    void ResetButtonTint() => _menuContent[_currentMenuContent].Buttons[_buttonIndex].ColorTinter.UnTint();

    public void OpenContent(Content content)
    {
        // Restores the button on the page being left, because Update only tints buttons on the top
        // page.
        ResetButtonTint();

        content.gameObject.SetActive(true);
        _menuContent.Add(content);
        _buttonIndex = 0;
    }

    public void Escape()
    {
        if (!_settingsOpen)
        {
            _settingsPanel.SetActive(true);
            _settingsInfo.Tint();
            _settingsOpen = true;
            _buttonIndex = 0;
        }
        else if (_settingsOpen && _menuContent.Count == 1)
        {
            ResetButtonTint();
            _settingsPanel.SetActive(false);
            _settingsInfo.UnTint();
            _settingsOpen = false;
        }
        else if (_settingsOpen && _menuContent.Count > 1)
        {
            ResetButtonTint();

            _buttonIndex = 0;
            _menuContent[_currentMenuContent].gameObject.SetActive(false);
            _menuContent.RemoveAt(_currentMenuContent);
            // Kept on the new top, for the rest of an Update whose Return click went back.
            _currentMenuContent = _menuContent.Count - 1;
        }
    }

    public void QuitGame() => Application.Quit();
}
