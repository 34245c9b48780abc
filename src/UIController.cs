/*
 * Connects the level screen buttons to the game controller: each click listener forwards to one
 * controller method, and both refreshButton and retryButton2 restart through refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {
	public Button nextButton;
	public Button perviousButton;
	public Button hintButton;
	public Button menuButton;
	public Button refreshButton;

	public Button returnButton;
	public Button tutorialOKButton;
	public Button retryButton2;
	public Button videoButton;
	
	public GameController gameController;
	
	
	// Use this for initialization
	void Awake () {
		nextButton.onClick.AddListener(() =>{
			gameController.nextLevel ();
		});
		perviousButton.onClick.AddListener (() => {
			gameController.perviousLevel ();
		});
		hintButton.onClick.AddListener(() =>{
			gameController.hint ();
		});
		menuButton.onClick.AddListener (() => {
			gameController.goMenu ();
		});
		refreshButton.onClick.AddListener (() => {
			gameController.refresh ();
		});
		retryButton2.onClick.AddListener(()=>{
			gameController.refresh();
		});
		returnButton.onClick.AddListener (() => {
			gameController.returnItemCB ();
		});
		tutorialOKButton.onClick.AddListener (() => {
			gameController.okItemCB ();
		});
		videoButton.onClick.AddListener (() => {
			gameController.startShowVidio();
		});

	}

	void Start () {

	}

	// Update is called once per frame
	void Update () {
	
	}
}
