/*
 * Runs a single-player tutorial. Start spawns one player bound to the first gamepad in FreeRoam
 * mode and publishes a LevelStartEvent to enable its controls, then a coroutine shows timed hint
 * texts. Midway the coroutine switches the player to Platformer and publishes LevelStartEvent
 * again, because PlayerMovement only applies a mode's gravity and speed when that event arrives.
 * Update lets the space key return to the MainMenu scene at any time, including mid-sequence.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class TutorialManager : MonoBehaviour
{

    public GameObject playerPrefab;
    public GameObject tutorialObject;
    private GameObject playerOne;
    private TextMeshProUGUI tutorialText;
    void Start()
    {
        //Grab Tutorial Text Box, and disable it's visibility
        tutorialText = tutorialObject.GetComponent<TextMeshProUGUI>();
        // Hidden until the coroutine fills in its first message.
        tutorialText.enabled = false;

        //Create player, set them to 3rd dimension
        Vector3 spawnPosition = new Vector3(-7.5f, -4.0f, 0);
        playerOne = Instantiate(playerPrefab, spawnPosition, Quaternion.identity);
        playerOne.GetComponent<SpriteRenderer>().color = Color.cyan;
        playerOne.GetComponent<PlayerMovement>().setPlayerNum(1);
        // Pairs the player with the first connected gamepad; with none connected, Gamepad.all[0]
        // is out of range.
        playerOne.GetComponent<PlayerInput>().SwitchCurrentControlScheme("PlayerControls", Gamepad.all[0]);
        // Must be set before the LevelStartEvent below so _StartLevel applies zero gravity and
        // speed 225.
        playerOne.GetComponent<PlayerMovement>().setMovementType(PlayerMovement.MovementType.FreeRoam);

        //Allow player controls
        EventBus.Publish(new LevelStartEvent(-1));

        //Begin Tutorial Text Sequence
        StartCoroutine(Tutorial());
        
    }

    //Goes through tutorial text, with greater than 3-5s segments inbetween each new text comes up.
    private IEnumerator Tutorial()
    {
        tutorialText.text = "Use the left joystick to move!";
        tutorialText.enabled = true;
        yield return new WaitForSeconds(3f);
        tutorialText.enabled = false;
        yield return new WaitForSeconds(3f);

        tutorialText.text = "Use the right joystick to aim and right bumper to shoot!";
        tutorialText.enabled = true;
        yield return new WaitForSeconds(5f);
        tutorialText.enabled = false;
        yield return new WaitForSeconds(3f);

        tutorialText.text = "Use the right trigger to throw a bomb!";
        tutorialText.enabled = true;
        yield return new WaitForSeconds(3f);

        tutorialText.enabled = false;
        yield return new WaitForSeconds(5f);

        tutorialText.text = "Now were switching dimensionality!";
        tutorialText.enabled = true;
        yield return new WaitForSeconds(3f);
        tutorialText.enabled = false;

        // The mode is changed first so the following LevelStartEvent sets gravityScale 10 and
        // speed 300 for platforming.
        playerOne.GetComponent<PlayerMovement>().setMovementType(PlayerMovement.MovementType.Platformer);

        EventBus.Publish(new LevelStartEvent(-1));
        yield return new WaitForSeconds(3f);

        tutorialText.text = "Your perspective is now side on!\nPress left bumper to jump!";
        tutorialText.enabled = true;
        yield return new WaitForSeconds(5f);
        tutorialText.enabled = false;
        yield return new WaitForSeconds(5f);

        tutorialText.text = "Thats all you need!\nPress spacebar to exit back to the main menu";
        tutorialText.enabled = true;
    }

    //Allow players to exit with spacebar
    void Update()
    {
        // Checked every frame independently of the coroutine, so leaving does not wait for the
        // text sequence to end.
        if (Keyboard.current.spaceKey.wasPressedThisFrame)
        {
            tutorialText.enabled = false;
            SceneManager.LoadScene("MainMenu");
        }
    }
}
