/*
 * Plays an NPC car's engine sounds. FixedUpdate turns the drivetrain's rpm ratio and throttle into
 * volume and pitch for the idle, throttle, transmission and brake sources. Setting the ignate or
 * shutdown flag starts a start or stop coroutine that steps engineState. off stops every source in
 * allAudios and on plays engineAudios, so starting silences everything, plays the start clip, and
 * brings the engine loops in before that clip ends.
 */
using UnityEngine;
using System.Collections;

public class NpcCarSound : MonoBehaviour {	
	
	[System.Serializable]
	public class CarAudio {
		public AudioSource source;
		public float volume, pitch;
	}

	public enum EngineState {Undifined, Start, Run, Stop, Off};

	//CarSounds
	public CarAudio Throttle;
	public bool loudThrottle = false;
	
	public CarAudio Idle;
	public bool loudIdle = false;
	
	public CarAudio Transmission;
	public bool TransmissionInReverseOnly = false;
	
	public CarAudio Brake;

	public CarAudio StartEngine, StopEngine;
	public EngineState engineState;

	public AudioSource[] engineAudios;
	public AudioSource[] allAudios;
	
	public float loudThrottleMinVolume = .5f;
	public float loudIdleMinVolume = .5f;
	public float prerun = 0.4f;
	
	[HideInInspector]
	public bool ignate = false;
	[HideInInspector]
	public bool shutdown = false;
	
	//Interal
	private Drivetrain drivetrain;
	private NpcCarController ccontrol;

	void Start () {
		drivetrain = GetComponent<Drivetrain>();
		ccontrol = GetComponent<NpcCarController>();
		
		Brake.source.pitch = Brake.pitch;
		
		StartEngine.source.volume = StartEngine.volume;
		StartEngine.source.pitch = StartEngine.pitch;
		StopEngine.source.volume = StopEngine.volume;
		StopEngine.source.pitch = StopEngine.pitch;
		
		// A component left at Undifined is silenced, so nothing plays until ignate is set.
		if (engineState == EngineState.Undifined) {off();}
	}

	void FixedUpdate () {
		// Each flag is cleared when its coroutine starts. A request made while the matching state
		// is already active stays pending until engineState leaves that state.
		if (ignate && (engineState != EngineState.Start)) {ignate = false; StartCoroutine(startEngine());}
		if (shutdown && (engineState != EngineState.Stop)) {shutdown = false; StartCoroutine(stopEngine());}
		
		if (engineState != EngineState.Off && drivetrain) {
			// For example, rpm 3000 with maxRPM 6000 gives 0.5, so the idle pitch becomes 0.5 +
			// Idle.pitch * 0.5.
			float rpmRatio = drivetrain.rpm / drivetrain.maxRPM;
			
			// Idle gets quieter as throttle rises, and loudIdle raises it to a floor. With
			// throttle 0.25, Idle.volume 1 and ratio 0.5 the value is 0.375, which the default
			// floor lifts to 0.5.
			Idle.source.volume = loudIdle ? Mathf.Clamp(Mathf.Clamp01((1 - drivetrain.throttle) * Idle.volume * rpmRatio), loudIdleMinVolume, 1) : Mathf.Clamp01((1 - drivetrain.throttle) * Idle.volume * rpmRatio);
			Idle.source.pitch = 0.5f + Idle.pitch * rpmRatio;
			
			// A base of 20% of the volume, scaled by rpm, remains with no throttle: throttle 0,
			// volume 1 and ratio 0.5 give 0.1.
			Throttle.source.volume = loudThrottle ? Mathf.Clamp(drivetrain.throttle * Throttle.volume * rpmRatio + Throttle.volume * 0.2f * rpmRatio, loudThrottleMinVolume, 1) : Mathf.Clamp01(drivetrain.throttle * Throttle.volume * rpmRatio + Throttle.volume * 0.2f * rpmRatio);
			Throttle.source.pitch = 0.5f + Throttle.pitch * rpmRatio;
			
			// With TransmissionInReverseOnly, the sound is heard only in gear 0; every other gear
			// gets volume and pitch 0.
			if (Transmission.source != null && TransmissionInReverseOnly) {
				Transmission.source.volume = (drivetrain.gear == 0) ? Mathf.Clamp01(drivetrain.throttle * Transmission.volume * rpmRatio + Transmission.volume * 0.2f * rpmRatio) : 0;
				Transmission.source.pitch = (drivetrain.gear == 0) ? 0.5f + Transmission.pitch * rpmRatio : 0;
			} else if (Transmission.source != null) {
				Transmission.source.volume = Mathf.Clamp01(drivetrain.throttle * Transmission.volume * rpmRatio + Transmission.volume * 0.2f * rpmRatio);
				Transmission.source.pitch = 0.5f + Transmission.pitch * rpmRatio;
			}
			
			// Brake volume is the product of brake input, drivetrain.velo scaled by 0.3, and
			// Brake.volume, capped at 1.
			if (Brake.source != null) {Brake.source.volume = Mathf.Clamp01(Brake.volume * ccontrol.brake * (drivetrain.velo * .3f));}
		}
	}
	
	IEnumerator startEngine() {
		off();
		engineState = EngineState.Start;
		if (!StartEngine.source.isPlaying) {StartEngine.source.Play();}
		// Waits for the clip length less its prerun fraction. A 2 s clip with prerun 0.4 waits 1.2
		// s, so the engine loops overlap the clip's last 0.8 s.
		yield return new WaitForSeconds(StartEngine.source.clip.length-StartEngine.source.clip.length*prerun);
		
		on();
		// engineState stays Start until the start clip finishes, so a pending ignate is not taken
		// up during the sequence.
		while (StartEngine.source.isPlaying) {yield return new WaitForEndOfFrame();}
		engineState = EngineState.Run;
	}

	IEnumerator stopEngine () {
		off();
		engineState = EngineState.Stop;
		if (!StopEngine.source.isPlaying) {StopEngine.source.Play();}
		while (StopEngine.source.isPlaying) {yield return new WaitForEndOfFrame();}
		engineState = EngineState.Off;
	}
	
	void off () {
        foreach (AudioSource a in allAudios) {a.Stop();}
	}
	
	void on () {
		foreach (AudioSource a in engineAudios) {a.Play();}
	}
}
