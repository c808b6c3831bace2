/*
 * Holds one quiz question with its answers, explanations, source and classification. The
 * constructor appends .jpg to image names without a three-letter extension and swaps º for ° in
 * the question, answers and explanations. The correct answer is expected at index 0 on input;
 * RandomizeAnswers shuffles the answers through SwapAnswers, which keeps mRightChoiceIndex
 * pointing at the correct one.
 */
using UnityEngine;

using System.Collections.Generic;

public class Question
{
	public enum DifficultyLevel
	{
		DIFFICULTY_LEVEL_NONE = -1,
		
		DIFFICULTY_LEVEL_EASY = 0,
		DIFFICULTY_LEVEL_MEDIUM,
		DIFFICULTY_LEVEL_HARD,
		DIFFICULTY_LEVEL_PRIMARY_SCHOOL,
		DIFFICULTY_LEVEL_IMPOSSIBLE,

		DIFFICULTY_LEVELS,
	};

	public enum Subject
	{
		SUBJECT_NONE = -1,
		
		SUBJECT_CHEMISTRY = 0,
		SUBJECT_MATERIALS,
		SUBJECT_INSTITUTIONAL,
		SUBJECT_ASTRONOMY,
		SUBJECT_BIOLOGY,
		SUBJECT_GEOLOGY,
		SUBJECT_MATHEMATICS,
		SUBJECT_NANOMATERIALS,
		SUBJECT_QUIZ,
		SUBJECT_EXTRA,
		SUBJECT_PERIODIC_TABLE,
		SUBJECT_FEMALE_RESEARCHER,
		SUBJECT_PHYSICS,
		SUBJECT_ENVIRONMENT,
		SUBJECT_ENERGY,
		SUBJECT_NANOTECHNOLOGY,
		SUBJECT_ENOLOGY,
		SUBJECT_ADULTS,
		SUBJECT_PRIMARY_SCHOOL,
		SUBJECT_EVOLUTION,
		SUBJECT_OCEANOGRAPHY,

		SUBJECTS
	};

	public Question(string question, List<string> answers, string shortExplanation, string longExplanation, string author, string center,
					string imageName, DifficultyLevel difficultyLevel, Subject subject)
	{
		// Add the extension jpg to the image name if it's necessary.
		ProcessExtensionJPG(ref imageName);
		
		// Replace the ordinal indicator º with the degree symbol °
		mQuestion				= ProcessSpecialCharacters(ref question);
		// The ref overload rewrites the caller's list in place; the new List then copies it, so
		// later shuffles don't reorder the caller's list.
		mAnswers				= new List<string>(ProcessSpecialCharacters(ref answers));
		mShortExplanation		= ProcessSpecialCharacters(ref shortExplanation);
		mLongExplanation		= ProcessSpecialCharacters(ref longExplanation);
		
		mAuthor					= author;
		mCenter					= center;

		mImageName				= imageName;
		
		mDifficultyLevel		= difficultyLevel;
		mSubject				= subject;
		
		mRightChoiceIndex		= 0;
	}
	
	// Checker methods
	
	private string ProcessExtensionJPG(ref string fileName)
	{
		if (fileName.Length > 0)
		{
			// Example: "cat" becomes "cat.jpg", "photo" becomes "photo.jpg" because its
			// fourth-last character is not a dot, and "photo.png" stays as is; an empty name stays
			// empty.
			if ((fileName.Length <= 3) || (fileName[fileName.Length - 4] != '.'))
			{
				fileName = fileName + ".jpg";
			}
		}
		
		return fileName;
	}

	private string ProcessSpecialCharacters(ref string info)
	{
		info = info.Replace("º", "°");
		return info;
	}

	private List<string> ProcessSpecialCharacters(ref List<string> info)
	{
		for (int counter = 0; counter < info.Count; counter++)
		{
			info[counter] = info[counter].Replace("º", "°");
		}

		return info;
	}
	
	// Accessors
	
	public string GetQuestion() { return mQuestion; }
	public List<string> GetAnswers() { return mAnswers; }
	
	public string GetAnswer(int index) { return mAnswers[index]; }
	
	public string GetShortExplanation() { return mShortExplanation; }
	
	public string GetLongExplanation() { return mLongExplanation; }
	
	public string GetAuthor() { return mAuthor; }
	public string GetCenter() { return mCenter; }
	
	public string GetImageName() { return mImageName; }
	
	public DifficultyLevel GetDifficultyLevel() { return mDifficultyLevel; }
	public Subject GetSubject() { return mSubject; }
	
	public int GetRightChoiceIndex() { return mRightChoiceIndex; }
	
	// Methods
	
	public void RandomizeAnswers()
	{
		// Random.Range with ints excludes the upper bound, so indices run 0 to 3 and at least four
		// answers are needed; the first swap moves the correct answer from 0 to a random slot,
		// then three random swaps mix the rest.
		SwapAnswers(0, Random.Range(0, 4));
		
		for (int counter = 0; counter < 3; counter++)
		{
			SwapAnswers(Random.Range(0, 4), Random.Range(0, 4));
		}
	}
	
	private void SwapAnswers(int index1, int index2)
	{
		if (index1 != index2)
		{
			string tempAnswer			= mAnswers[index1];

			mAnswers[index1]			= mAnswers[index2];
			mAnswers[index2]			= tempAnswer;

			// Example: with the correct answer at 1, swapping 1 and 3 moves it to 3; equal indices
			// are a no-op.
			if (mRightChoiceIndex == index1)
			{
				mRightChoiceIndex		= index2;
			}
			else if (mRightChoiceIndex == index2)
			{
				mRightChoiceIndex		= index1;
			}
		}
	}
	
	// Attributes ------------------------------------------------
	
	private string					mQuestion;
	private List<string>			mAnswers;
	
	private string					mShortExplanation;
	private string					mLongExplanation;
	
	private string					mAuthor;
	private string					mCenter;
	
	private string					mImageName;
	
	private DifficultyLevel			mDifficultyLevel;
	private Subject					mSubject;
	
	private int						mRightChoiceIndex;
}
