/// <summary>
/// Keeps one lazily created shared instance that hands each bend request to a DefaultTrousers
/// strategy, picking one method per leg by angle band, or resetting when bending is off.
/// </summary>
public class TrousersContext{
	
	private static TrousersContext instance;
	private TrousersStrategy trouser;
	
	private TrousersContext(){
		trouser = new DefaultTrousers();
	}
	
	public static TrousersContext Instance{
		get{
			if(instance == null){
				instance = new TrousersContext();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// When bend is false, the trousers reset whatever the angles.
	/// </summary>
	public void TrousesChange(bool bend, float leftAngle, float rightAngle){
		if (bend == true)
		{
			// Each leg is tested on its own, so one call can trigger one left and one right
			// method.
			if (leftAngle > 25f)
			{
				this.trouser.LeftAngleGreater25(leftAngle);
			}
			else if (leftAngle < 25f && leftAngle > 0f)
			{
				this.trouser.LeftAngleBetween0To25(leftAngle);
			}
			else if (leftAngle <= 0f)
			{
				// An angle of 0 lands here, because the middle band excludes 0.
				this.trouser.LeftAngleLess0(leftAngle);
			}
			if (rightAngle > 25f)
			{
				this.trouser.RightAngleGreater25(rightAngle);
			}
			else if (rightAngle < 25f && rightAngle > 0f)
			{
				this.trouser.RightAngleBetween0To25(rightAngle);
			}
			else if (rightAngle <= 0f)
			{
				this.trouser.RightAngleLess0(rightAngle);
			}
		}
		else 
		{
			this.trouser.ResetTrousers();
		}
	}
}
