/*
 * Keeps a running clock while its timerTrigger flag is on: each frame Update recomputes seconds
 * since startTime and a "m:ss:cc" string. The flag starts off, so the clock does not advance until
 * PauseTimer first toggles it on. StopTimer and PauseTimer refresh the values once when they are
 * called.
 */
using UnityEngine;

public class GameTimer : MonoBehaviour {

	private float startTime;
	private string formatTime;
	private bool timerTrigger;
	private float ellapsedTime;

	private float timeLimit;

	
	void Awake() 
	{
		this.startTime = Time.time;
	}
	
	void Update()
	{
		if(this.timerTrigger)
		{
			this.UpdateTimer();
		}
	}
	
	public float TimeLimit {
		get {
			return this.timeLimit;
		}
		set {
			this.timeLimit = value;
		}
	}
	
	public float EllapsedTime 
	{
		get { return this.ellapsedTime; }
		set { this.ellapsedTime = value; }
	}

	void UpdateTimer() 
	{
		this.ellapsedTime = Time.time - this.startTime;
		
		int theMins = (int)(this.ellapsedTime / 60);
		int theSecs = (int)(this.ellapsedTime % 60);
		// Centiseconds come from the fractional part: 75.456 s gives 1 min, 15 s and (7545.6 %
		// 100) = 45, formatted "1:15:45".
		int theCentiSecs = (int)((this.ellapsedTime * 100) % 100);
		
		this.formatTime = theMins.ToString() + ":" + theSecs.ToString("00") + ":" + theCentiSecs.ToString("00");
	}
	
	public string FormatTime
	{
		get { return this.formatTime; }
	}
	
	public float GetTimeBaseOnSecond()
	{
		return this.ellapsedTime;
	}
	
	public bool IsTimeUp() 
	{
		return this.ellapsedTime > this.timeLimit;
	}
	
	public void ResetTimer() {
		this.startTime = Time.time;
		this.ellapsedTime = 0;
	}
	
	public void PauseTimer() 
	{
		this.timerTrigger = !this.timerTrigger;
		if(this.timerTrigger)
			this.startTime = Time.time - this.ellapsedTime;
		this.UpdateTimer();
	}
	
	public void StopTimer() 
	{
		this.timerTrigger = false;
		this.UpdateTimer();
	}

}
