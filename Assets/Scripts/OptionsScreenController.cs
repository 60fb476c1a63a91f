/*
 * Builds the pause menu: a title, Resume and Quit buttons, and sliders for music volume, effects
 * volume and steering sensitivity. The sliders start from, and write back to, the GameController
 * values. Resume resumes the game and pops this screen. Quit opens a confirmation window and
 * disables the other controls and race touch input until the window is answered. Confirming calls
 * GameController.Win, pops the screen, and may return to scene 0. Canceling just restores input.
 */
using UnityEngine;

public class OptionsScreenController : ALViewController
{
	protected ALView backgroundView;
	protected ALLabelView titleLabel;
	
	protected ALButtonView backButtonView;
	protected ALButtonView exitButtonView;
	protected ALLabelView musicLabel;
	protected ALSliderView musicSlider;
	protected ALLabelView sfxLabel;
	protected ALSliderView sfxSlider;
	protected ALLabelView sensitivityLabel;
	protected ALSliderView sensitivitySlider;
	protected ALAlertWindow alertWindow;
	
	public override void LoadView()
	{
		float labelWidth = 184f;
		float labelHeight = 40f;
		float sliderWidth = 208f;
		float sliderHeight = 6f;
		float spacing = 52f;
		float spacingX = 12f;
		// Rows step down by spacing, so the label rows sit at y 210, 158 and 106.
		float spacingY = 210f;
		float sliderOffsetY = 14f;
		float sliderOffsetX = 212f;
		string fontName = "_fonts/RussellSquare";
		// Screens wider than 480 pixels get the larger font, narrower labels, a taller slider and
		// a smaller horizontal slider offset.
		if(Screen.width>480)
		{
			sliderHeight = 9;
			labelWidth = 128;
			sliderOffsetX = 200f;
			fontName = "_fonts/RussellSquare24";
		}
		
		// Initialize the view
		_view = new ALView("Options Menu");
		
		// Add subviews
		backgroundView = new ALImageView("Background",null,new Rect(0f,0f,480f,320f));
		_view.AddSubview(backgroundView);
		
		titleLabel = new ALLabelView("Title Label","PAUSE MENU",new Rect(120f,280f,240f,32f),"_fonts/RussellSquare24");
		titleLabel.AddShadow();
		backgroundView.AddSubview(titleLabel);
		
		backButtonView = new ALButtonView("Back Button","RESUME",new Rect(350f,16f,128f,48f),fontName);
		backButtonView.observer = this;
		backgroundView.AddSubview(backButtonView);
		
		exitButtonView = new ALButtonView("Exit Button","QUIT",new Rect(2f,16f,128f,48f),fontName);
		exitButtonView.observer = this;
		backgroundView.AddSubview(exitButtonView);
		
		musicLabel = new ALLabelView("Music Volume Label","Music Volume:",new Rect(spacingX,spacingY,labelWidth,labelHeight),fontName);
		musicLabel.alignment = TextAlignment.Right;
		musicLabel.AddShadow();
		backgroundView.AddSubview(musicLabel);
		
		// The slider is offset from its label; on the base layout it starts at x = 12+212 = 224
		// and y = 210+14 = 224.
		musicSlider = new ALSliderView("Music Slider",new Rect(spacingX+sliderOffsetX,spacingY+sliderOffsetY,sliderWidth,sliderHeight));
		musicSlider.observer = this;
		// Seeded from the current setting so the slider opens at the stored value.
		musicSlider.sliderValue = GameController.musicVolume;
		backgroundView.AddSubview(musicSlider);
		
		spacingY-=spacing;
		sfxLabel = new ALLabelView("SFX Volume Label","SFX Volume:",new Rect(spacingX,spacingY,labelWidth,labelHeight),fontName);
		sfxLabel.alignment = TextAlignment.Right;
		sfxLabel.AddShadow();
		backgroundView.AddSubview(sfxLabel);
		
		sfxSlider = new ALSliderView("SFX Slider",new Rect(spacingX+sliderOffsetX,spacingY+sliderOffsetY,sliderWidth,sliderHeight));
		sfxSlider.observer = this;
		sfxSlider.sliderValue = GameController.sfxVolume;
		backgroundView.AddSubview(sfxSlider);
		
		spacingY-=spacing;
		sensitivityLabel = new ALLabelView("Sensitivity Label","Steering Sensitivity:",new Rect(spacingX,spacingY,labelWidth,labelHeight),fontName);
		sensitivityLabel.alignment = TextAlignment.Right;
		sensitivityLabel.AddShadow();
		backgroundView.AddSubview(sensitivityLabel);
		
		sensitivitySlider = new ALSliderView("Sensitivity Slider",new Rect(spacingX+sliderOffsetX,spacingY+sliderOffsetY,sliderWidth,sliderHeight));
		sensitivitySlider.observer = this;
		sensitivitySlider.sliderValue = GameController.sensitivityValue;
		backgroundView.AddSubview(sensitivitySlider);
	}
	
	public override void DestroyResources()
	{
		sensitivitySlider.Release();
		sensitivitySlider = null;
		sensitivityLabel.Release();
		sensitivityLabel = null;
		sfxSlider.Release();
		sfxSlider = null;
		sfxLabel.Release();
		sfxLabel = null;
		musicSlider.Release();
		musicSlider = null;
		musicLabel.Release();
		musicLabel = null;
		backButtonView.Release();
		backButtonView = null;
		exitButtonView.Release();
		exitButtonView = null;
		titleLabel.Release();
		titleLabel = null;
		backgroundView.Release();
		backgroundView = null;
		
		base.DestroyResources();
	}
	
	#region ALAlertWindowDelegate Methods
	
	/// <summary>
	/// Runs after the quit confirmation. It re-enables the controls and touch input, ends the race
	/// through Win, and disposes of the alert before the screen is popped.
	/// </summary>
	public override void alertWindowWasConfirmed (ALAlertWindow _alertWindow)
	{
		// Enable back
		backButtonView.userInteractionEnabled = true;
		exitButtonView.userInteractionEnabled = true;
		musicSlider.userInteractionEnabled = true;
		sfxSlider.userInteractionEnabled = true;
		sensitivitySlider.userInteractionEnabled = true;
		
		TrackRacer.ignoreTouchInput = false;
		
		// Win for exit
		GameController.Win();
		
		// Cleanup
		alertWindow.RemoveFromSuperview();
		alertWindow.Release();
		alertWindow = null;
		
		if(GameController.paused)
		{
			GameController.Resume();
		}
		if(navigationController!=null)
		{
			navigationController.PopViewController();
		}
		
		// Checked after Win has run; a positive game-over state sets the returning flag and loads
		// scene 0.
		if(GameController.gameOverState>0)
		{
			PlayerPrefs.SetInt("Returning From Level",1);
			Application.LoadLevel(0);
			GameController.MelmeLioDisplayFrontEnd();
		}
	}
	
	/// <summary>
	/// Cancelling only undoes what opening the alert did; the game stays paused and this screen
	/// stays open.
	/// </summary>
	public override void alertWindowWasCanceled(ALAlertWindow _alertWindow)
	{
		// Enable back
		backButtonView.userInteractionEnabled = true;
		exitButtonView.userInteractionEnabled = true;
		musicSlider.userInteractionEnabled = true;
		sfxSlider.userInteractionEnabled = true;
		sensitivitySlider.userInteractionEnabled = true;
		
		TrackRacer.ignoreTouchInput = false;
		
		// Cleanup
		alertWindow.RemoveFromSuperview();
		alertWindow.Release();
		alertWindow = null;
	}
	
	#endregion
	
	public override void buttonWasReleased (object button)
	{
		if(button == backButtonView)
		{
			// Back to game
			if(alertWindow==null)
			{
				if(GameController.paused)
				{
					GameController.Resume();
				}
				if(navigationController!=null)
				{
					navigationController.PopViewController();
				}
			}
		}
		else if(button == exitButtonView)
		{
			// Quit game
			if(alertWindow==null)
			{
				// The font for the alert follows the same screen-width rule used in LoadView.
				if(Screen.width>480)
				{
					alertWindow = new ALAlertWindow("AlertWindow","_fonts/RussellSquare24");
				}
				else
				{
					alertWindow = new ALAlertWindow("AlertWindow","_fonts/RussellSquare");
				}
				alertWindow.observer = this;
				alertWindow.messageText = "Return to menus.\nAre you sure?";
				backgroundView.AddSubview(alertWindow);
				
				// Disable back
				backButtonView.userInteractionEnabled = false;
				exitButtonView.userInteractionEnabled = false;
				musicSlider.userInteractionEnabled = false;
				sfxSlider.userInteractionEnabled = false;
				sensitivitySlider.userInteractionEnabled = false;
				
				// Also stops the race from reacting to touches until the alert is answered.
				TrackRacer.ignoreTouchInput = true;
			}
		}
		else if(button == musicSlider)
		{
			// Update music
			GameController.musicVolume = musicSlider.sliderValue;
		}
		else if(button == sfxSlider)
		{
			// Update sfx
			GameController.sfxVolume = sfxSlider.sliderValue;
		}
		else if(button == sensitivitySlider)
		{
			// Update sensitivity
			GameController.sensitivityValue = sensitivitySlider.sliderValue;
		}
	}
}
