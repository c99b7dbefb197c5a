using UnityEngine;

/// <summary>
/// Drives three cell blocks in a chain. When block 1 wraps it starts block 3, block 3 starts block
/// 2, and block 2 starts block 1. A timer of -1 marks an idle block.
/// </summary>
public class ControlMimounScript : MonoBehaviour {
	//Cellblocks holen (geht wohl nur Inspector allerdungs..)
	public GameObject cellBlock1;
	public GameObject cellBlock2;
	public GameObject cellBlock3;
	//komponenten der Cellblocks speichern
	MegaPointCache[] cells1;
	MegaPointCache[] cells2;
	MegaPointCache[] cells3;
	
	
	//die noch eigentlich obsolete Klasse zum ein und ausblenden speichern
	public Animation VisibilityAnimation1;
	public Animation VisibilityAnimation2;
	
	//die Timer, die die Animationsgeschwindigkeit bestimmen
	public float timer1=-1;
	/// <summary>
	/// Defaults to 0 while timers 1 and 3 start at -1, so only block 2 runs when the scene begins.
	/// </summary>
	public float timer2;
	public float timer3=-1;
	
	//Weitere Timer, die die einzelnen Zeitschritte steuern
	float time1;
	float time2;
	float time3;
	//Ein Hilfstimer
	float tempTimer1 = -1;
	float tempTimer2;
	float tempTimer3 = -1;
	
	//Die Grundgeschwindikgeit der Animationen um sie schnell zu ändern müssen nur zugehörige Timer und variablen verändert werden
	public float speed;
	
	//Wann/Wo entspricht der Timer welchem Animationsschritt
	public float wabertime1;
	public float mutatetime1;
	public float disolvetime1;
	public float stoptime1;
	public float wabertime3;
	public float mutatetime3;
	public float disolvetime3;
	public float stoptime3;
	
	//nach wie vielen Abspielen soll die Animation zurückgesetzt werden
	public float looptime;
	
	//welche Geschwindkeit hat der Schmelze Filter
	public float meltSpeed;
	
	//Anfangstumorlevel
	public int cancerLevel;
	
	//Flags, um zu wissen weche Zelle wann wie Cancerartig ist
	bool isCancer1;
	bool isCancer2;
	bool isCancer3;
	
	//Flags mit denen man weiß welche Animation blockiert sind (zb Meta, hidden, stopped)
	public bool isBlacked1;
	public bool isBlacked2;
	public bool isBlacked3;
	//Flag welche Zelle aus welcher Meta gerade blockiert ist
	public bool isBlocked1 = false;
	public bool isBlocked2 = false;
	public bool isBlocked3 = false;
	
	//Flags die dem HealingScript mitteilen, dass diese Zelle Krebs ist, aber keine Abbildung oder MegaPointanimation mehr erhielt
	bool isHealed1 = true;
	bool isHealed2 = true;
	bool isHealed3 = true;
	
	//Flag die speichern ob und welche der drei Zellen sich noch bewegen - im gegensatz zu isBlacked sind hier Zellen nicht blockiert wenn gerade gestoppt oder hidden
	public bool isMoving1 = true;
	public bool isMoving2 = true;
	public bool isMoving3 = true;
	
	//Scripte der Krebszelle speichern
	public TextureChanger cancerCell1;
	public TextureChanger cancerCell2;
	public TextureChanger cancerCell3;
	
	public TextureChanger mutantCell1;
	public TextureChanger mutantCell2;
	public TextureChanger mutantCell3;
	
	public VisibilityChanger hideCell1;
	public VisibilityChanger hideCell2;
	public VisibilityChanger hideCell3;
	
	public MegaNoise mn1;
	public MegaNoise mn2;
	public MegaNoise mn3;
	
	public MegaMelt mm1;
	public MegaMelt mm2;
	public MegaMelt mm3;
	
	public MegaPointCache mpc1;
	public MegaPointCache mpc2;
	public MegaPointCache mpc3;
	
	//Buffer aus dem wir Micronews holen
	public ValueBuffer buffer;
	public NaehrstoffeEmitter ne;
	public GameObject micronutrientSender;
	
	private int micronutrients;
	private int tempMicronutrients;
	
	//Einfach Zufall bei level 1
	public float rand;
	
	private bool tempPause;
	
	//pause hilfstimer
	private float pause1;
	private float pause2;
	private float pause3;
	
	//Speicher wie viel gepausd wurde
	private float dif1;
	private float dif2;
	private float dif3;
	
	//noch Hilfsvariablen
	private bool anim1;
	private bool anim2;
	private bool anim3;
	
	// Use this for initialization
	void Start () {
		//Bufferinitialisieren
		buffer.buffer = 8;
		
		//MegaPointCachen der Cellblocks holen
		cells1 = cellBlock1.GetComponentsInChildren<MegaPointCache>();
		cells2 = cellBlock2.GetComponentsInChildren<MegaPointCache>();
		cells3 = cellBlock3.GetComponentsInChildren<MegaPointCache>();
		//copy properties                --copy properties in Editor scheint bei Arrays nicht zu funktionieren
		foreach (MegaPointCache a in cells1)
		{
			//Animations sind erstmal aus--->                     ACHTUNG
			a.animated = false;
			a.time = timer1;
			a.speed = speed;
		}
		foreach (MegaPointCache a in cells2)
		{
			//Animations sind erstmal aus--->                     ACHTUNG
			a.animated = false;
			a.time = timer2;
			a.speed = speed;
		}
		foreach (MegaPointCache a in cells3)
		{
			//Animations sind erstmal aus--->                     ACHTUNG
			a.animated = false;
			a.time = timer3;
			a.speed = speed;
		}
		
		//HilfstimeInitialisieren
		time1 = Time.time;
		time2 = Time.time;
		time3 = Time.time;
		
		//Tumorlevel Initialisieren
		cancerLevel = 2;
		setCancerLevel();
		
		//alle Krebstexturen rausnehmen
		cancerCell1.setVisibility(false);
		hideCell1.setVisibility(false);
		cancerCell2.setVisibility(false);
		hideCell2.setVisibility(false);
		cancerCell3.setVisibility(false);
		hideCell3.setVisibility(false);
		
	}
	
	// Update is called once per frame
	void Update () {
		//PAUSE MANAGEMENT  bzw der pseudopause
		if(tempPause!=ValueBuffer.doPause)
		{
			//wenn aktuell auf Pause
			if(ValueBuffer.doPause)
			{
				//Stoppe alle Partikel
				ne.doPause=true;
				
				//speichere Pausezeitpunkt
				pause1=Time.time;
				pause2=Time.time;
				pause3=Time.time;
				
				//setze isMoving auf off, damit die Updates nicht die Zeit weiterzählen obwohl pause
				isMoving1=false;
				isMoving2=false;
				isMoving3=false;
				
				//speichrere den aktuellen Animations/Playstatus
				anim1 = mn1.Animate;
				anim2 = mn2.Animate;
				anim3 = mn3.Animate;		
				
				//Megaobjekte mit Rauschverhalten werden pausiert
				mn1.Animate = false;
				mn2.Animate = false;
				mn3.Animate = false;
				
				//alle Spheres/Positionsobjekte werden gestoppt
				foreach (MegaPointCache a in cells1)
				{
					a.animated = false;
				}
				foreach (MegaPointCache a in cells2)
				{
					a.animated = false;
				}
				foreach (MegaPointCache a in cells3)
				{
					a.animated = false;
				}
				
				
				//wenn Pause beendet wurde
			}else
			{
				//und aktiviere Partikelsystem wieder
				ne.doPause=false;
				
				//berechne wie lange pausiert wurde
				dif1 += Time.time - pause1;
				dif2 += Time.time - pause2;
				dif3 += Time.time - pause3;
				
				//der timer soll weiterlaufen, außer bei blockierten Zellen
				isMoving1=!isBlocked1;
				isMoving2=!isBlocked2;
				isMoving3=!isBlocked3;
				
				//setze Rausch/ Playzustand auf den davor
				mn1.Animate = anim1;
				mn2.Animate = anim2;
				mn3.Animate = anim3;
				
				//starte alle Spheres die animiert werden sollen wieder
				foreach (MegaPointCache a in cells1)
				{
					a.animated = true;
				}
				foreach (MegaPointCache a in cells2)
				{
					a.animated = true;
				}
				foreach (MegaPointCache a in cells3)
				{
					a.animated = true;
				}
			}
			//und aktalisiere coreLoop-bufferwert
			tempPause=ValueBuffer.doPause;
		}
		
		// While paused no timer, level or animation step is updated.
		if(tempPause!=true)
		{
			//aus diesem buffer nimmt sich unsere Krabbe die micros
			micronutrients=(buffer.buffer);
			
			//wenn sich was ändert, sende es an die Animationen
			if(tempMicronutrients!=micronutrients)
			{
				ne.numSimultanousSpawns=micronutrients;//Parameter des Partikelsystems setzen
				tempMicronutrients = micronutrients;
				//setze Nutrientsanimation mit neuem Wert
				micronutrientSender.SendMessage("setValue",micronutrients);
			}
			
			//zaehle unsere Timer nach vorne, es sind genau die die nicht stopped, gepausd oder hidden sind (isMoving)
			if(timer1>=0)	timer1 = Time.time-time1 - dif1; else isMoving1=false;
			if(timer2>=0)	timer2 = Time.time-time2 - dif2; else isMoving2=false;
			if(timer3>=0)	timer3 = Time.time-time3 - dif3; else isMoving3=false;
			
			//timer die länger laufen als geloopt werden soll werden sind zurückgesetzt
			if(timer1>=looptime/speed) {time1 = Time.time; timer1=0;}
			if(timer2>=looptime/speed) {time2 = Time.time; timer2=0;}
			if(timer3>=looptime/speed) {time3 = Time.time; timer3=0;}
			
			//Tumorlevel bestimmmt sich über den Buffer
			cancerLevel=2-(buffer.buffer/40);
			
			
			//wenn timer gerade neu gestartet wurde (differenz wechselt von pos wert in neg wert) dann zurücksetzen
			
			//der eigentliche Animationszeitwert soll die Zeit mal die animspeed sein
			setAnimtime1(timer1);
			//hier wurde es zurückgesetzt in dem auch die animationen wieder angeschaltet werden
			if(timer1-tempTimer1 < 0)
			{
				if(isHealed1) cancerCell1.resetCell();
				//setze Textur wieder zurück
				mutantCell1.blocked=false;
				//und setze Zelle 3 an die von Zelle 1 übergabenen stelle
				timer3=0;
				time3 = Time.time;
				tempTimer3=0; dif3=0;
				
				if(!isBlocked3 ) isMoving3=true;
				
				//i-ten Timer zum Start bringen
				timer1= -1; tempTimer1=-1;
				
				//Zellen ausblenden - wenn sie nicht Blockiert wurden
				if(!isBlocked1){
					cancerCell1.setVisibility(false);
					hideCell1.setVisibility(false);}
				//Level neu setzen
				setCancerLevel();
			}
			//siehe timer1
			setAnimtime2(timer2);
			if(timer2-tempTimer2 < 0)
			{
				if(isHealed2) cancerCell2.resetCell();
				//setze Textur wieder zurück
				mutantCell2.blocked=false;
				//und setze Zelle 1 an die von Zelle 2 übergabenen stelle
				timer1=0;
				dif1=0;
				time1 = Time.time;
				tempTimer1=0;
				
				if(!isBlocked1) isMoving1=true;
				
				//i-ten Timer zum Start bringen
				timer2= -1; tempTimer2=-1;
				
				//Zellen ausblenden - wenn sie nicht Blockiert wurden
				if(!isBlocked2){
					cancerCell2.setVisibility(false);
					hideCell2.setVisibility(false);}
				//Level neu setzen
				setCancerLevel();
			}
			//siehe timer1
			setAnimtime3(timer3);
			if(timer3-tempTimer3 < 0)
			{
				if(isHealed3) cancerCell3.resetCell();
				//setze Textur wieder zurück
				mutantCell3.blocked=false;
				
				//und setze Zelle 2 an die von Zelle 3 übergabenen stelle
				timer2=0;
				dif2=0;
				time2 = Time.time;
				tempTimer2=0;
				
				if(!isBlocked2) isMoving2=true;
				
				//i-ten Timer zum Start bringen
				timer3= -1; tempTimer3=-1;
				//Zellen ausblenden - wenn sie nicht Blockiert wurden
				if(!isBlocked3){
					cancerCell3.setVisibility(false);
					hideCell3.setVisibility(false);}
				//Level neu setzen
				
				setCancerLevel();
			}
			
			//die Animationssteps
			
			//Wabern
			if(timer1 > wabertime1/speed && timer1 < wabertime1/speed + 0.5f && isMoving1)
			{
				if(isCancer1) mn1.Animate=true;
			}
			if(timer2 > wabertime1/speed && timer2 < wabertime1/speed + 0.5f && isMoving2)
			{
				if(isCancer2) mn2.Animate=true;
			}
			if(timer3 > wabertime3/speed && timer3 < wabertime3/speed + 0.5f && isMoving3)
			{
				if(isCancer3) mn3.Animate=true;
			}
			
			//Visibility an und mutieren
			if(timer1 > mutatetime1/speed && timer1 < mutatetime1/speed + 0.5f)
			{
				cancerCell1.setVisibility(true);
				hideCell1.setVisibility(true);
				if(isCancer1)
				{
					mn1.Animate=false;
					cancerCell1.setCancer(true);
					if(isMoving1)
					{
						mutantCell1.switchTexture(true);
						mutantCell1.blocked=true;
					}
				}
			}
			if(timer2 > mutatetime1/speed && timer2 < mutatetime1/speed + 0.5f)
			{
				cancerCell2.setVisibility(true);
				hideCell2.setVisibility(true);
				if(isCancer2)
				{
					mn2.Animate=false;
					cancerCell2.setCancer(true);
					if(isMoving2)
					{
						mutantCell2.switchTexture(true);
						mutantCell2.blocked=true;
					}
				}
			}
			if(timer3 > mutatetime3/speed && timer3 < mutatetime3/speed + 0.5f)
			{
				cancerCell3.setVisibility(true);
				hideCell3.setVisibility(true);
				if(isCancer3)
				{
					mn3.Animate=false;
					cancerCell3.setCancer(true);
					if(isMoving3)
					{
						mutantCell3.switchTexture(true);
						mutantCell3.blocked=true;
					}
				}
			}
			
			//Beginne alles auszublenden
			if(timer1 > disolvetime1/speed && timer1 < disolvetime1/speed + 2f)
			{
				//boolsche tags zum status der krabben
				mutantCell1.blocked=false;
				if(isBlacked1==false)
				{
					isBlocked1=false;
					isMoving1=true;
				}
				//fade out
				if(isCancer1)
				{
					if(isHealed1)
					{
						cancerCell1.disolve();
						mpc1.animated=false;
					}
				}else
				{
					cancerCell1.disolve();
					mpc1.animated=false;
				}
			}
			if(timer2 > disolvetime1/speed && timer2 < disolvetime1/speed + 2f)
			{
				mutantCell2.blocked=false;
				if(isBlacked2==false)
				{
					isBlocked2=false;
					isMoving2=true;
				}
				//fade out
				if(isCancer2)
				{
					if(isHealed2)
					{	
						mpc2.animated=false;
						cancerCell2.disolve();
					}
				}else
				{
					mpc2.animated=false;
					cancerCell2.disolve();
				}
			}
			if(timer3 > disolvetime3/speed && timer3 < disolvetime3/speed + 2f)
			{
				mutantCell3.blocked=false;
				if(isBlacked3==false)
				{
					isBlocked3=false;
					isMoving3=true;
				}
				//fade out
				if(isCancer3)
				{
					if(isHealed3)
					{
						mpc3.animated=false;
						cancerCell3.disolve();
					}
				}else
				{
					mpc3.animated=false;
					cancerCell3.disolve();
				}
			}
			
			//Metastasis1: stoppe
			if(timer1 > stoptime1/speed && timer1 < stoptime1/speed + 0.5f)
			{
				mm1.Amount=0;
				if(isCancer1)
				{
					mutantCell1.switchTextureDirectly(false);
					//sperre Textur bis Loop-Ende
					mutantCell1.blocked=true;
					
					//Blockflaggetzetzen- wenn gerade nicht gehealt wurde
					if(!isHealed1)
					{
						isMoving1=false;
						isBlacked1=true;
						isBlocked1=true;
					}
				}
			}
			
			//Metastasis2: stoppe
			if(timer2 > stoptime1/speed && timer2 < stoptime1/speed + 0.5f)
			{
				mm2.Amount=0;
				if(isCancer2)
				{
					mutantCell2.switchTextureDirectly ( false );
					mutantCell2.blocked=true;
					
					if(!isHealed2)
					{
						isMoving2=false;
						isBlacked2=true;
						isBlocked2=true;
					}
				}
			}
			
			//Metastasis3: stoppe
			if(timer3 > stoptime3/speed && timer3 < stoptime3/speed + 0.5f)
			{
				mm3.Amount=0;
				if(isCancer3)
				{
					mutantCell3.switchTextureDirectly ( false );
					mutantCell3.blocked=true;
					
					if(!isHealed3)
					{
						isMoving3=false;
						isBlacked3=true;
						isBlocked3=true;
					}
				}
			}
			
			//die sind gerade healstatsu
			if(cancerLevel < 2)
			{
				//heile einzelne Krebszellen und nimm ihre der auf dem weg befindliche Anteil wieder raus
				if(timer1>= 0 && isBlocked1== true && timer1 < disolvetime1/speed)
				{
					// Moving the start back by the remaining gap makes the timer jump to the
					// dissolve time. Example: disolvetime1 6, speed 1, timer1 4 gives time1 -= 2,
					// so timer1 becomes 6 and the dissolve step starts on the next frame.
					time1-=disolvetime1/speed-timer1;
					isBlocked1= false;
					isMoving1=true;
					isHealed1=true;
				}
				
				if(timer2>= 0 && isBlocked2 == true && timer2 < disolvetime1/speed)
				{
					time2-=disolvetime1/speed-timer2;
					isBlocked2= false;
					isMoving2=true;
					isHealed2=true;
				}
				
				if(timer3>= 0 && isBlocked3 == true && timer3 < disolvetime3/speed)
				{
					time3-=disolvetime3/speed-timer3;
					isBlocked3= false;
					isMoving3=true;
					isHealed3=true;
				}
			}
			// Must run last so the next frame's wrap check compares against this frame's final
			// values, including resets made above.
			tempTimer1 = timer1;
			tempTimer2 = timer2;
			tempTimer3 = timer3;
			
		}
		
	}
	
	//setze Animtimer indem viele viele Values durchgehen ... das entspricht auch dem PointTime-wert im MegaInstance..
	void setAnimtime1(float atime1)
	{
		foreach (MegaPointCache a in cells1)
		{
			
			if(isMoving1 == false) a.animated = false;
			if(isMoving1 == true)
			{
				a.animated = true;
				a.time = atime1 * speed;
			}
		}
	}
	void setAnimtime2(float  atime1)
	{
		foreach (MegaPointCache a in cells2)
		{
			if(isMoving2 == false) a.animated = false;
			if(isMoving2 == true)
			{
				a.animated = true;
				a.time = atime1 * speed;
			}
		}
	}
	void setAnimtime3(float atime1)
	{
		foreach (MegaPointCache a in cells3)
		{
			if(isMoving3 == false) a.animated = false;
			if(isMoving3 == true)
			{
				a.animated = true;
				a.time = atime1 * speed;
			}
		}
	}
	
	/// <summary>
	/// Levels outside 0..2 change no flags. Level 2 leaves isBlacked as it is, so frozen blocks
	/// stay frozen.
	/// </summary>
	void setCancerLevel()
	{
		//zufällig welche krabben krebsartig sind, dann hat das Bild ein schönes Sammelsurium an gesundem und krebsartigem Gewebe
		if(cancerLevel == 1)
		{
			// The integer overload excludes 100, giving 0..99. Values 51..99 (49 of 100) make all
			// three blocks healthy together.
			rand=Random.Range(0,100);
			if(rand > 50)
			{
				isCancer1 =false;
				isCancer2 =false;
				isCancer3 =false;
			}else
			{
				isCancer1 =true;
				isCancer2 =true;
				isCancer3 =true;
			}
			isHealed1=true;
			isHealed2=true;
			isHealed3=true;
			isBlacked1 = false;
			isBlacked2 = false;
			isBlacked3 = false;
		}
		
		//Sonderstatus 2: gesund ist auch gesund
		if(cancerLevel == 0)
		{
			isCancer1 =false;
			isCancer2 =false;
			isCancer3 =false;
			isHealed1=true;
			isHealed2=true;
			isHealed3=true;
			isBlacked1 = false;
			isBlacked2 = false;
			isBlacked3 = false;
		}
		
		//alles ist onko
		if(cancerLevel == 2)
		{
			isCancer1 =true;
			isCancer2 =true;
			isCancer3 =true;
			//und diese Flags kennzeichnen die Zellen die gerade vom Healingscript gehealt wurden
			isHealed1= false ;
			isHealed2=false;
			isHealed3=false;
		}
	}
}
