/*
 * Keeps one player's score, hit count and response times; AddScore records each answer and the
 * getters derive rates from that record, giving 0 when it is empty.
 */
using System.Collections.Generic;

public class Player
{
	public Player()
	{
		mScore = 0;

		mResponseTimes = new List<float>(20);
	}
	
	// Accessors
	
	public int GetScore() { return mScore; }
	
	public void AddScore(bool isHit, float responseTime, float maximumResponseTime)
	{
		// Misses still record a response time, so the list counts every answer given.
		if (isHit)
		{
			int prize = Singleton<ScoreManager>.GetInstance().GetCurrentScorePrize();
			
			mScore+= prize;
			
			mNumberOfHits++;
		}
		
		mResponseTimes.Add(responseTime);
	}
	
	public float GetAverageResponseTime()
	{
		float average = 0.0f;
		
		for (int counter = 0; counter < mResponseTimes.Count; counter++)
		{
			average+= mResponseTimes[counter];
		}
		
		if (mResponseTimes.Count > 0)
		{
			average/= mResponseTimes.Count;
		}
		
		return average;
	}
	
	public float GetHitRate()
	{
		float hitRate = 0.0f;
		
		if (mResponseTimes.Count > 0)
		{
			// Example: 3 hits over 4 answers gives 0.75.
			hitRate = ((float)mNumberOfHits) / mResponseTimes.Count;
		}
		
		return hitRate;
	}
	
	// Attributes -------------------------------------------------------
	
	public int mScore;
	
	public int mNumberOfHits;

	public List<float> mResponseTimes;
}
