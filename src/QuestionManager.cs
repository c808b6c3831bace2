/*
 * Loads quiz questions from XML into mQuestions and groups their positions into index buckets by
 * difficulty, by subject and by both. It then hands callers random non-repeating picks from one
 * bucket. The source format, a Resources asset holding all languages, is parsed by
 * LoadQuestionFromFile and written back out as a flat per-language file whose Random element holds
 * a check code made of characters sampled from each wording and answer. Loading that flat file
 * recomputes the code the same way and logs whether it matches. The constructor must create the
 * buckets, then load, then index, because QuestionPrecalculations reads mQuestions and every
 * loader clears it first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reached elsewhere through Singleton&lt;QuestionManager&gt;.GetInstance(), as
/// AddQuestionsFromList does; all loading and indexing happen inside the constructor, so the lists
/// are ready once an instance exists.
/// </summary>
public class QuestionManager : Singleton<QuestionManager>
{
    /// <summary>
    /// Used only as the starting capacity of mQuestions and every index list, not as a limit: the
    /// lists grow past it, and CheckQuestionListSize logs when mQuestions has.
    /// </summary>
    private const int MAXIMUM_QUESTION_NUMBER = 1000;

    /// <summary>
    /// Holds every loaded question; its positions are the indexes stored in all the bucket lists
    /// and returned by AddQuestions, so reordering it without rerunning QuestionPrecalculations
    /// would make the buckets point at the wrong questions.
    /// </summary>
    private List<Question> mQuestions;

    /// <summary>
    /// Built one character at a time by AddToCheckCode while a loader reads or a writer writes;
    /// each of them resets it to empty first, so it reflects only the last file handled.
    /// </summary>
    private string mCheckCode;

    /// <summary>
    /// Set only when a Random element is read, so after a file without one it keeps its earlier
    /// value, which is null before any.
    /// </summary>
    private string mFileCheckCode;

    /// <summary>
    /// Holds 0 to mQuestions.Count - 1, the bucket used when neither a difficulty nor a subject is
    /// asked for.
    /// </summary>
    private List<int> mQuestionIndexes;
    /// <summary>
    /// One list per difficulty, indexed by (int)DifficultyLevel, each holding the mQuestions
    /// positions of that difficulty.
    /// </summary>
    private List<List<int> > mQuestionIndexesForDifficultyLevels;
    /// <summary>
    /// One list per subject, indexed by (int)Subject, each holding the mQuestions positions of that
    /// subject.
    /// </summary>
    private List<List<int> > mQuestionIndexesForSubjects;
    /// <summary>
    /// Indexed [difficulty][subject]: the outer list has DIFFICULTY_LEVELS entries and each holds
    /// SUBJECTS lists, so a question with difficulty 2 and subject 5 lands in [2][5].
    /// </summary>
    private List<List<List<int> > > mQuestionIndexesForSubjectsAndDifficulties;

    public QuestionManager() : base ()
    {
        this.mQuestions = new List<Question>(MAXIMUM_QUESTION_NUMBER);
        this.mQuestionIndexes = new List<int>(MAXIMUM_QUESTION_NUMBER);

        // Every bucket is allocated up front, one for each enum value below the count members, so
        // QuestionPrecalculations and AddQuestions can index them directly without creating lists
        // on demand.
        this.mQuestionIndexesForDifficultyLevels = new List<List<int> >((int)Question.DifficultyLevel.DIFFICULTY_LEVELS);

        for (int i = 0; i < (int)Question.DifficultyLevel.DIFFICULTY_LEVELS; i++)
        {
            this.mQuestionIndexesForDifficultyLevels.Add(new List<int>(MAXIMUM_QUESTION_NUMBER));
        }

        this.mQuestionIndexesForSubjects = new List<List<int> >((int)Question.Subject.SUBJECTS);
        for (int i = 0; i < (int)Question.Subject.SUBJECTS; i++)
        {
            this.mQuestionIndexesForSubjects.Add(new List<int>(MAXIMUM_QUESTION_NUMBER));
        }

        this.mQuestionIndexesForSubjectsAndDifficulties = new List<List<List<int> > >((int)Question.DifficultyLevel.DIFFICULTY_LEVELS);
        for (int i = 0; i < (int)Question.DifficultyLevel.DIFFICULTY_LEVELS; i++)
        {
            this.mQuestionIndexesForSubjectsAndDifficulties.Add(new List<List<int> >((int)Question.Subject.SUBJECTS));
            for (int j = 0; j < (int)Question.Subject.SUBJECTS; j++)
            {
                this.mQuestionIndexesForSubjectsAndDifficulties[i].Add(new List<int>(MAXIMUM_QUESTION_NUMBER));
            }
        }

        // Order matters: LoadQuestions fills mQuestions, CheckQuestionListSize looks at its
        // capacity after any growth, and QuestionPrecalculations indexes it; indexing before
        // loading would leave every bucket empty.
        this.LoadQuestions();
        this.CheckQuestionListSize();
        this.QuestionPrecalculations();
    }

    /// <summary>
    /// Takes a position from the buckets or from AddQuestions; an index outside 0 to
    /// GetQuestionCount() - 1 makes the List indexer throw ArgumentOutOfRangeException.
    /// </summary>
    public Question GetQuestion(int index)
    {
        return this.mQuestions[index];
    }

    public int GetQuestionCount()
    {
        return this.mQuestions.Count;
    }

    /// <summary>
    /// Appends numberOfQuestions random distinct positions to questionIndexes, drawn from the
    /// bucket that matches the filters and skipping any question whose subject equals
    /// subjectExcluded. Indexes already in questionIndexes count as taken, so callers can fill one
    /// list over several calls, for example two easy then three hard, without repeats.
    /// </summary>
    internal void AddQuestions(ref List<int> questionIndexes, int numberOfQuestions, Question.DifficultyLevel difficultyLevel = Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE, Question.Subject subject = Question.Subject.SUBJECT_NONE, Question.Subject subjectExcluded = Question.Subject.SUBJECT_NONE)
    {
        // Zero or a negative count adds nothing.
        if (numberOfQuestions > 0)
        {
            // Picks the bucket from which filters are set: neither gives all questions, both give
            // the [difficulty][subject] list, and one gives that single dimension. For difficulty
            // EASY and subject SUBJECT_NONE the third branch uses
            // mQuestionIndexesForDifficultyLevels[(int)EASY]. subjectExcluded is applied on top in
            // every branch.
            if ((difficultyLevel == Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE) && (subject == Question.Subject.SUBJECT_NONE))
            {
                AddQuestionsFromList(ref questionIndexes, numberOfQuestions, this.mQuestionIndexes, subjectExcluded);
            }
            else if ((difficultyLevel != Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE) && (subject != Question.Subject.SUBJECT_NONE))
            {
                AddQuestionsFromList(ref questionIndexes, numberOfQuestions, this.mQuestionIndexesForSubjectsAndDifficulties[(int)difficultyLevel][(int)subject], subjectExcluded);
            }
            else if (difficultyLevel != Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE)
            {
                AddQuestionsFromList(ref questionIndexes, numberOfQuestions, this.mQuestionIndexesForDifficultyLevels[(int)difficultyLevel], subjectExcluded);
            }
            else if (subject != Question.Subject.SUBJECT_NONE)
            {
                AddQuestionsFromList(ref questionIndexes, numberOfQuestions, this.mQuestionIndexesForSubjects[(int)subject], subjectExcluded);
            }
            else
            {
                Debug.LogError("Unexpected case, make sure every condition is valid");
            }
        }
    }

    /// <summary>
    /// For each requested slot, draws random entries of questionIndexListToUse until one is neither
    /// already in questionIndexes nor of subject subjectExcluded, then appends it and moves to the
    /// next slot.
    /// </summary>
    private void AddQuestionsFromList(ref List<int> questionIndexes, int numberOfQuestions, List<int> questionIndexListToUse, Question.Subject subjectExcluded = Question.Subject.SUBJECT_NONE)
    {
        for (int i = 0; i < numberOfQuestions; i++)
        {
            bool foundNotRepeatedQuestion = false;
            int tries = 0;
            int questionIndex = -1;

            // The try counter restarts for every slot and allows numberOfQuestions * 10000
            // rejected draws, for example 30000 when three are asked for. If the bucket holds
            // fewer acceptable questions than requested, the later slots run out of tries and add
            // nothing, so the list grows by fewer than numberOfQuestions with no error reported.
            while (!foundNotRepeatedQuestion && (tries < (numberOfQuestions*10000)))
            {
                // The int overload of UnityEngine.Random.Range excludes its upper bound, so any
                // entry 0..Count-1 can be drawn. An empty bucket yields index 0 on an empty list,
                // which throws ArgumentOutOfRangeException.
                questionIndex = questionIndexListToUse[UnityEngine.Random.Range(0, questionIndexListToUse.Count)];

                // With the default subjectExcluded of SUBJECT_NONE, questions whose own subject is
                // SUBJECT_NONE are rejected as well. Contains scans the whole list, so each check
                // costs time in proportion to how many indexes are already collected.
                if (!questionIndexes.Contains(questionIndex) && Singleton<QuestionManager>.GetInstance().GetQuestion(questionIndex).GetSubject()!=subjectExcluded)
                {
                    foundNotRepeatedQuestion = true;

                    questionIndexes.Add(questionIndex);
                }
                else
                {
                    tries++;
                }
            }
        }
    }

    /// <summary>
    /// Fills mQuestions for the configured language: from the built asset if it exists, otherwise,
    /// on the editor platform only, by rebuilding from the source asset and writing a new built
    /// file.
    /// </summary>
    public void LoadQuestions()
    {
        string assetName = "";
        string language = "";

        // Only English and Spanish pick an asset and a language code; any other ID leaves both
        // strings empty.
        ConfigurationManager.LanguageID languageID = Singleton<ConfigurationManager>.GetInstance().GetLanguageID();
        switch (languageID)
        {
            case ConfigurationManager.LanguageID.LANGUAGE_ID_ENGLISH:
                assetName = "XML/QuestionsEN";
                language = "en";
                break;
            case ConfigurationManager.LanguageID.LANGUAGE_ID_SPANISH:
                assetName = "XML/QuestionsES";
                language = "es";
                break;
        }
        try
        {
            Debug.Log("Trying to read our XML");
            // Resources.Load paths omit the extension and are case sensitive on some platforms.
            TextAsset xmlData = (TextAsset)Resources.Load(assetName, typeof(TextAsset));
           
            // The built asset is parsed and its check code compared; a mismatch is only logged and
            // the questions are kept.
            if (xmlData != null)
            {
                Debug.Log("QuestionsES/EN Exists");
                LoadQuestionsXMLForEditor(xmlData);
                Debug.Log(mQuestions.Count + " questions loaded from own XML file");
            }
            else if (Singleton<ConfigurationManager>.GetInstance().IsCurrentPlatformEditor())// Write new file for editor
            {
                Debug.Log("QuestionsES/EN file not found, creating");
                this.LoadQuestionFromFile("Questions.xml", language); //Use the original XML
                WriteQuestionsXMLFromArrayForEditor(this.mQuestions, language); // Write new one
                Debug.Log(mQuestions.Count + " questions created from original XML file");
                Debug.Log("------------------------------------------ CODE WAS CREATED: " + mCheckCode);
            }
            else
            {
                // Outside the editor with no built asset, mQuestions is left as it was, which is
                // empty when called from the constructor, so every bucket stays empty.
                Debug.Log("NO QUESTION WRITING ON FINAL RELEASE!!");
            }

        }
        catch (Exception e)
        {
            // Exceptions from either branch, including the one LoadQuestionFromFile rethrows, stop
            // here, so construction goes on and indexes whatever mQuestions holds at that point.
            Debug.LogError("There was an error loading XML file" + e);
        }
    }

    /// <summary>
    /// Parses the built format: one Question element per question, carrying the text, four answers,
    /// explanations, enum names and credits as attributes, plus a Random element holding the check
    /// code written with them.
    /// </summary>
    private void LoadQuestionsXMLForEditor(TextAsset xmlData)
    {
        string questionText = "";
        List<string> answerList = new List<string>(4);
        string shortExplanation = "";
        string longExplanation = "";
        string author = "";
        string center = "";
        string image = "";
        Question.DifficultyLevel difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE;
        Question.Subject subject = Question.Subject.SUBJECT_NONE;

        try
        {
            // Both are reset so the list and the recomputed code describe this file alone.
            mQuestions.Clear();
            mCheckCode = "";

            XmlReaderSettings settings = new XmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(new StringReader(xmlData.text), settings))
            {
                if (reader != null)
                {
                    // Numbering starts at 1 in every reader and writer; starting at 0 here would
                    // sample different characters and the codes would never match.
                    int questionNumber = 1;
                    while (reader.Read())
                    {
                        // End tags report no attributes, so only Question start tags pass; the
                        // Questions root has a different name and is skipped.
                        if ((reader.Name == "Question") && reader.HasAttributes)
                        {
                            questionText = reader.GetAttribute("Wording");

                            // Check code is built by taking one character of the wording at
                            // position questionNumber % length, with questionNumber starting at 1
                            // for the first question. Example: for question 3 with a 10-char
                            // wording, char index 3 is appended. An empty wording throws
                            // DivideByZeroException here, which the outer catch logs, ending the
                            // load.
                            AddToCheckCode(questionText[questionNumber % questionText.Length]); 


                            for (int i = 0; i < 4; i++)
                            {
                                // Each answer i uses offset questionNumber + i + 1, so for question 1
                                // answers 0..3 sample positions 2, 3, 4 and 5 modulo their own lengths.
                                // This must match the writer exactly or the codes will differ.
                                int answerOffset = questionNumber + (i + 1);
                                // A missing AnswerN attribute comes back null and the Length below
                                // throws, so the outer catch logs it and mQuestions keeps only the
                                // questions read before it.
                                answerList.Add(reader.GetAttribute("Answer" + i));

                                AddToCheckCode(answerList[i][answerOffset % answerList[i].Length]);
                            }

                            shortExplanation = reader.GetAttribute("ShortExplanation");
                            longExplanation = reader.GetAttribute("LongExplanation");

                            string subjectString = reader.GetAttribute("Theme");
                            // Theme and DifficultyLevel hold enum names, as the writers produce
                            // them with ToString(); the two switch helpers map them back and
                            // return the NONE value for anything unknown or missing.
                            subject = GetSubjectFromTheme(subjectString);

                            string difficultyString = reader.GetAttribute("DifficultyLevel");
                            difficulty = GetDifficultyLevel(difficultyString);

                                    
                            author = reader.GetAttribute("Author");
                            center = reader.GetAttribute("Center");
                            image = reader.GetAttribute("Image");
                            mQuestions.Add(new Question(questionText, answerList, shortExplanation, longExplanation, author, center, image, difficulty, subject));
                            // answerList is reused across questions, so it is emptied here after
                            // the Question is built; without this, answerList[i] above would still
                            // read the previous question's four answers for the check code.
                            answerList.Clear();
                            questionNumber++;
                        }
                        else if (reader.Name == "Random")
                        {
                            Debug.Log("WE HAVE CRC");
                            // ReadString returns the element's text, the code the writer stored;
                            // the element may come anywhere, since the comparison waits until the
                            // whole file is read.
                            mFileCheckCode = reader.ReadString();
                            Debug.Log("FILE CRC CODE ---------------- " + mFileCheckCode);

                        }
                    }

                    Debug.Log("READER GENERATED CRC CODE ---------------- " + mCheckCode);

                    // A mismatch is logged with both codes but changes nothing: the questions stay
                    // loaded and this method does not rewrite the file.
                    if (mCheckCode == mFileCheckCode)
                    {
                        Debug.Log("CODES ARE EQUAL");

                    }
                    else
                    {
                        Debug.Log("ERROR, REWRITE FILE");
                        Debug.LogFormat("{0}", mCheckCode);
                        Debug.LogFormat("{0}", mFileCheckCode);

                    }
                }
            }


        }
        catch (Exception e)
        {
            Debug.LogError("There was an error loading XML file" + e);
        }
    }
    /// <summary>
    /// Same parser as LoadQuestionsXMLForEditor but reading a file under
    /// Application.persistentDataPath; any exception during the read triggers a rebuild from the
    /// source asset and a write of a fresh file there.
    /// </summary>
    private void LoadQuestionsXML(string lang)
    {
        string questionText = "";
        List<string> answerList = new List<string>(4);
        string shortExplanation = "";
        string longExplanation = "";
        string author = "";
        string center = "";
        string image = "";
        Question.DifficultyLevel difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE;
        Question.Subject subject = Question.Subject.SUBJECT_NONE;
        String path = "XML/Questions" + lang + ".xml";
        

        try
        {
            mQuestions.Clear();
            mCheckCode = "";

            XmlReaderSettings settings = new XmlReaderSettings();
            // Combining persistentDataPath with the relative path reads a writable per-user file
            // rather than a Resources asset.
            using(XmlReader reader = XmlReader.Create(Path.Combine(Application.persistentDataPath, path), settings))
            {
                if (reader != null)
                {
                    Debug.Log("XML READER IS NOT NULL");
                    int questionNumber = 1;
                    while (reader.Read())
                    {
                        if ((reader.Name == "Question") && reader.HasAttributes)
                        {
                            questionText = reader.GetAttribute("Wording");

                            // Same check code sampling as the editor loader: wording char at
                            // questionNumber % length, answer i at (questionNumber + i + 1) % length.
                            // Keep all four readers and writers in step.
                            AddToCheckCode(questionText[questionNumber % questionText.Length]); 


                            for (int i = 0; i < 4; i++)
                            {
                                int answerOffset = questionNumber + (i + 1);
                                answerList.Add(reader.GetAttribute("Answer"+i));

                                AddToCheckCode(answerList[i][answerOffset % answerList[i].Length]);
                            }

                            
                            
                            shortExplanation = reader.GetAttribute("ShortExplanation");
                            longExplanation = reader.GetAttribute("LongExplanation");
                            
                            string subjectString = reader.GetAttribute("Theme");
                            subject = GetSubjectFromTheme(subjectString);

                            string difficultyString = reader.GetAttribute("DifficultyLevel");
                            difficulty = GetDifficultyLevel(difficultyString);

                             
                            author = reader.GetAttribute("Author");
                            center = reader.GetAttribute("Center");
                            image = reader.GetAttribute("Image");
                            mQuestions.Add(new Question(questionText, answerList, shortExplanation, longExplanation, author, center, image, difficulty, subject));
                            answerList.Clear();
                            questionNumber++;
                        }
                        else if(reader.Name == "Random")
                        {
                            Debug.Log("WE HAVE CRC");
                            mFileCheckCode = reader.ReadString();
                            Debug.Log("FILE CRC CODE ---------------- " + mFileCheckCode);

                        }
                    }

                    // With no questions read, no character was added, so nothing is compared or
                    // logged.
                    if (mCheckCode!="")
                    {
                    Debug.Log("READER GENERATED CRC CODE ---------------- " + mCheckCode);

                        if (mCheckCode == mFileCheckCode)
                        {
                        Debug.Log("CODES ARE EQUAL");

                        }
                        else
                        {
                        Debug.Log("ERROR, REWRITE FILE");
                        }
                }
                }
            }

            
        }
        catch (Exception e)
        {
            // A missing file, malformed XML or a missing attribute all lead here.
            // LoadQuestionFromFile clears mQuestions before rebuilding, so partial results from
            // the failed read are dropped; if the rebuild itself throws, its rethrown exception
            // leaves this method and WriteQuestionsXMLFromArray is not reached.
            Debug.LogError("There was an error loading XML file" + e);
            Debug.Log("File not found, creating");
            //Write that file according to the one provided
            this.LoadQuestionFromFile("Questions.xml", lang); //Use the original
            WriteQuestionsXMLFromArray(this.mQuestions, lang); // Write a clean one
            Debug.Log("------------------------------------------ CODE WAS CREATED");
            Debug.Log("------------------------------------------ CODE " + mCheckCode);
        }
    }

    /// <summary>
    /// Writes questions into Application.dataPath/Resources in the format LoadQuestionsXMLForEditor
    /// reads, recomputing mCheckCode along the way and storing it in a closing Random element.
    /// </summary>
    private void WriteQuestionsXMLFromArrayForEditor(List<Question> questions, string language)
    {
        string path = "";
        switch (language)
        {
            case "en":
                path = "XML/QuestionsEN.xml";
                break;
            case "es":
                path = "XML/QuestionsES.xml";
                break;
        }
        // Reset so the stored code covers only the questions written now, with characters appended
        // in the same order the loaders read them.
        mCheckCode = "";

        XmlWriterSettings settings = new XmlWriterSettings();
        // Indenting and one attribute per line only change layout; the loaders read attributes by
        // name.
        settings.Indent = true;
        settings.NewLineOnAttributes = true;


        using (XmlWriter writer = XmlWriter.Create(Application.dataPath + "/Resources/" + path, settings))
        {

            // ID counts from 0 and is written for each question, while the check code uses
            // questionNumber, which counts from 1.
            int questionID = 0;
            int questionNumber = 1;
            writer.WriteStartDocument();
            writer.WriteStartElement("Questions");
            // A failure is logged here and the using block still closes the writer, so the file
            // can be left ending partway.
            try
            {
                foreach (Question question in questions)
                {
                    writer.WriteStartElement("Question");
                    writer.WriteAttributeString("ID", questionID.ToString());
                    writer.WriteAttributeString("Wording", question.GetQuestion());

                    string wording = question.GetQuestion();
                    // Sampling must match the loaders: wording char at questionNumber % length, then
                    // answer i at (questionNumber + i + 1) % length, questionNumber starting at 1.
                    AddToCheckCode(wording[questionNumber % wording.Length]);
                    List<string> answers = question.GetAnswers();
                    // Loops over however many answers the question has; the questions passed in
                    // come from LoadQuestionFromFile, which keeps only those with exactly four,
                    // matching the loaders' fixed count.
                    for (int i = 0; i < answers.Count; i++)
                    {
                        writer.WriteAttributeString("Answer" + i, answers[i]);

                        string answer = answers[i];
                        int answerOffset = questionNumber + (i + 1);
                        AddToCheckCode(answer[answerOffset % answer.Length]);
                    }

                    writer.WriteAttributeString("ShortExplanation", question.GetShortExplanation());
                    writer.WriteAttributeString("LongExplanation", question.GetLongExplanation());
                    // The enum names from ToString() are what GetSubjectFromTheme and
                    // GetDifficultyLevel match on reload, so renaming an enum member makes files
                    // already written load as NONE.
                    writer.WriteAttributeString("Theme", question.GetSubject().ToString());
                    writer.WriteAttributeString("DifficultyLevel", question.GetDifficultyLevel().ToString());
                    writer.WriteAttributeString("Author", question.GetAuthor());
                    writer.WriteAttributeString("Center", question.GetCenter());
                    writer.WriteAttributeString("Image", question.GetImageName());
                    writer.WriteEndElement();
                    questionNumber++;
                    questionID++;

                }

                // Written after every question, so it carries the complete code.
                writer.WriteStartElement("Random");
                writer.WriteString(mCheckCode);
                writer.WriteEndElement();

                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            catch (Exception e)
            {
                Debug.LogError("There was an error writing XML file" + e);
            }
        }
    }

    /// <summary>
    /// Writes the same format without ID attributes into Application.persistentDataPath; there is
    /// no catch here, so a write error propagates to the caller.
    /// </summary>
    private void WriteQuestionsXMLFromArray(List<Question> questions, string language)
    {
        string path = "";
        switch (language)
        {
            case "en":
                path = "XML/QuestionsEn.xml";
                break;
            case "es":
                path = "XML/QuestionsEs.xml";
                break;
        }
        mCheckCode = "";

        // XmlWriter.Create does not create missing folders, so the XML folder is made first.
        DirectoryInfo directoryInfo = new DirectoryInfo(Application.persistentDataPath + "/XML");
        if(!directoryInfo.Exists)
            directoryInfo.Create();
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.Indent = true;
        settings.NewLineOnAttributes = true;
        using(XmlWriter writer = XmlWriter.Create(Path.Combine(Application.persistentDataPath, path), settings))
        {
            int questionNumber = 1;
            writer.WriteStartDocument();
            writer.WriteStartElement("Questions");
            foreach (Question question in questions)
            {
                writer.WriteStartElement("Question");
                writer.WriteAttributeString("Wording", question.GetQuestion());

                string wording = question.GetQuestion();
                AddToCheckCode(wording[questionNumber % wording.Length]);
                List<string> answers = question.GetAnswers();
                for (int i = 0; i < answers.Count; i++)
                {
                    writer.WriteAttributeString("Answer" + i, answers[i]);

                    string answer = answers[i];
                    int answerOffset = questionNumber + (i + 1);
                    AddToCheckCode(answer[answerOffset % answer.Length]);
                }

                writer.WriteAttributeString("ShortExplanation", question.GetShortExplanation());
                writer.WriteAttributeString("LongExplanation", question.GetLongExplanation());
                writer.WriteAttributeString("Theme", question.GetSubject().ToString());
                writer.WriteAttributeString("DifficultyLevel", question.GetDifficultyLevel().ToString());
                writer.WriteAttributeString("Author", question.GetAuthor());
                writer.WriteAttributeString("Center", question.GetCenter());
                writer.WriteAttributeString("Image", question.GetImageName());
                writer.WriteEndElement();
                questionNumber++;

            }

            writer.WriteStartElement("Random");
            writer.WriteString(mCheckCode);
            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndDocument();
        }
    }

    /// <summary>
    /// Parses the source asset XML/Questions, which stores every language together, keeping only
    /// text whose idioma attribute equals language. Values collect in locals as elements go by and
    /// are committed as one Question when a pregunta node is reached after wording has been read.
    /// </summary>
    private void LoadQuestionFromFile (string filename, string language)
    {
        string questionText = "";
        // Capacity only; exactly four answers are needed to keep a question.
        List<string> answerList = new List<string>(6);
        string shortExplanation = "";
        string longExplanation = "";
        string author = "";
        string center = "";
        string image = "";
        Question.DifficultyLevel difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE;
        Question.Subject subject = Question.Subject.SUBJECT_NONE;
		
        try
        {
            this.mQuestions.Clear();

            // A missing asset gives null here and reading text throws, which ends in the rethrow
            // below.
            TextAsset xmlData = (TextAsset)Resources.Load("XML/Questions", typeof(TextAsset));

            XmlReaderSettings settings = new XmlReaderSettings();
            using(XmlReader reader = XmlReader.Create(new StringReader(xmlData.text), settings))
            {    
				if (reader != null)
                {
                    while (reader.Read())
                    {
                        // Wording in other languages is skipped, so with no match questionText
                        // stays empty and no question is committed.
                        if ((reader.Name == "enunciadoIdioma") && (reader.HasAttributes) && (reader.GetAttribute("idioma") == language))
                        {
                            questionText = reader.ReadString();
							
							
                            questionText = cleanString(questionText);
							
                        }
                        // Options and the short and long explanations sit inside the
                        // respuestaIdioma element; ReadSubtree walks only that element's
                        // descendants.
                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "respuestaIdioma") && (reader.Name == "respuestaIdioma") && (reader.HasAttributes) && (reader.GetAttribute("idioma") == language))
                        {
                            XmlReader subtree = reader.ReadSubtree();
                            if (subtree != null)
                            {
                                while (subtree.Read())
                                {
                                    if ((subtree.Name == "opcion1") || (subtree.Name == "opcion2") || (subtree.Name == "opcion3") || (subtree.Name == "opcion4"))
                                    {
                                        string answer = subtree.ReadString();
                                        // Empty options are dropped, so a question with a blank
                                        // option ends with three answers and is rejected below.
                                        if (answer != null && answer.Length > 0)
                                        {
                                            answer = cleanString(answer);
                                            answerList.Add(answer);
                                        }
                                    }
                                    else if (subtree.Name == "explicacionCorta")
                                    {
                                        string explanation = subtree.ReadString();
                                        explanation = cleanString(explanation);
                                        shortExplanation = explanation;
                                    }
                                    else if (subtree.Name == "explicacionLarga")
                                    {
                                        string explanation = subtree.ReadString();
                                        explanation = cleanString(explanation);
                                        longExplanation = explanation;
                                    }
                                }
                            }
                        }
                        // tema and dificultad carry ido codes that are mapped to the enums;
                        // unmatched codes give NONE. Neither value is reset after a question, so a
                        // question lacking the element keeps the previous one's value.
                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "tema"))
                        {
                            switch (reader.GetAttribute("ido"))
                            {
                                case "0000000001":
                                    subject = Question.Subject.SUBJECT_CHEMISTRY;
                                    break;
                                case "0000000002":
                                    subject = Question.Subject.SUBJECT_MATERIALS;
                                    break;
                                case "0000000003":
                                    subject = Question.Subject.SUBJECT_INSTITUTIONAL;
                                    break;
                                case "0000000004":
                                    subject = Question.Subject.SUBJECT_ASTRONOMY;
                                    break;
                                case "0000000005":
                                    subject = Question.Subject.SUBJECT_BIOLOGY;
                                    break;
                                case "0000000006":
                                    subject = Question.Subject.SUBJECT_GEOLOGY;
                                    break;
                                case "0000000007":
                                    subject = Question.Subject.SUBJECT_MATHEMATICS;
                                    break;
                                case "0000000008":
                                    subject = Question.Subject.SUBJECT_NANOMATERIALS;
                                    break;
                                case "0000000009":
                                    subject = Question.Subject.SUBJECT_QUIZ;
                                    break;
                                case "0000000010":
                                    subject = Question.Subject.SUBJECT_EXTRA;
                                    break;
                                case "0000000011":
                                    subject = Question.Subject.SUBJECT_PERIODIC_TABLE;
                                    break;
                                case "0000000012":
                                    subject = Question.Subject.SUBJECT_FEMALE_RESEARCHER;
                                    break;
                                case "0000000013":
                                    subject = Question.Subject.SUBJECT_PHYSICS;
                                    break;
                                case "0000000014":
                                    subject = Question.Subject.SUBJECT_ENVIRONMENT;
                                    break;
                                case "0000000015":
                                    subject = Question.Subject.SUBJECT_ENERGY;
                                    break;
                                case "0000000016":
                                    subject = Question.Subject.SUBJECT_NANOTECHNOLOGY;
                                    break;
                                case "0000000017":
                                    subject = Question.Subject.SUBJECT_ENOLOGY;
                                    break;
                                case "0000000018":
                                    subject = Question.Subject.SUBJECT_ADULTS;
                                    break;
                                case "0000000019":
                                    subject = Question.Subject.SUBJECT_PRIMARY_SCHOOL;
                                    break;
                                case "0000000020":
                                    subject = Question.Subject.SUBJECT_EVOLUTION;
                                    break;
                                case "0000000021":
                                    subject = Question.Subject.SUBJECT_OCEANOGRAPHY;
                                    break;
                                default:
                                    subject = Question.Subject.SUBJECT_NONE;
                                    break;
                            }
                        }
                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "dificultad"))
                        {
                            switch (reader.GetAttribute("ido"))
                            {
                                case "0000000001":
                                    difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_EASY;
                                    break;
                                case "0000000002":
                                    difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM;
                                    break;
                                case "0000000003":
                                    difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_HARD;
                                    break;
                                case "0000000004":
                                    difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_PRIMARY_SCHOOL;
                                    break;
                                case "0000000005":
                                    difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_IMPOSSIBLE;
                                    break;
                                default:
                                    difficulty = Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE;
                                    break;
                            }
                        }
						if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "autor"))
                        {
                            // Missing attributes concatenate as empty text, so an autor element
                            // with neither attribute still sets author to a single space, which
                            // passes the author-or-center test below.
                            string fullName = reader.GetAttribute("nombre") + " " + reader.GetAttribute("apellidos");
                            if (fullName!=null)
                                author = fullName;
                            else
                                author = "";
                        }
                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "centro"))
                        {
                            // ReadString gives the element's text, which is empty when it has
                            // none.
                            string centerName = reader.ReadString();
                            if (centerName != null)
                                center = centerName;
                            else
                                center = "";
                        }
                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == "imagen"))
                        {
                            string imageName = reader.ReadString();
                            if (imageName != null)
                                image = imageName;
                            else
                                image = "";
                        }
                        // Every text field is cleared on commit or reject, so a pregunta node met
                        // before new wording is read is passed over; the first one after wording
                        // is read decides the question.
                        if ((reader.Name == "pregunta") && (questionText != ""))
                        {
                            if ((questionText != "") && (answerList.Count == 4))
                            {
                                // A question needs exactly four answers and an author or a center;
                                // for example, three answers with a center are rejected and
                                // logged.
                                if ((author != "") || (center != ""))
                                {
                                    this.mQuestions.Add(new Question(questionText, answerList, shortExplanation, longExplanation, author, center, image, difficulty, subject));
                                    answerList.Clear();
                                    questionText = "";
                                    shortExplanation = "";
                                    longExplanation = "";
                                    author = "";
                                    center = "";
                                    image = "";
                                    // Skips the rejection log below and moves to the next node.
                                    continue;
                                }
                            }
                            Debug.LogError("Wrong Question??\nQ: " + questionText
                                + "\nA: " + answerList + "\nShort:   " + shortExplanation
                                + "\nLong:    " + longExplanation + "\nAuthor:  " + author
                                + "\nCenter:  " + center + "\nImage:   " + image
                                + "\nDiffLvl: " + difficulty + "\nSubject: " + subject);
                            // The fields are cleared after a reject too, so a bad question's text,
                            // answers and credits do not carry into the next one; subject and
                            // difficulty are not among them.
                            answerList.Clear();
                            questionText = "";
                            shortExplanation = "";
                            longExplanation = "";
                            author = "";
                            center = "";
                            image = "";
                        }
                    }
                }
                else 
				{
                    Debug.LogError("Could not create an XmlReader from a language file");
                }
            }
            
        }
        catch (Exception e)
        {
            Debug.LogError("There was an error loading XML file" + e);
            // Thrown on, so LoadQuestions writes no built file from an empty or partial list.
            throw;
        }
    }

    /// <summary>
    /// Logs when mQuestions has grown past MAXIMUM_QUESTION_NUMBER: List doubles its capacity on
    /// overflow, so 1001 questions raise it from 1000 to 2000 and the message appears.
    /// </summary>
    private void CheckQuestionListSize()
    {
        //Check we have a List big enought to optimize performance
        if (this.mQuestions.Capacity > MAXIMUM_QUESTION_NUMBER)
        {
            Debug.Log("Default list size should be higher");
        }
    }

    /// <summary>
    /// Rebuilds every bucket from mQuestions; it must run after any change to mQuestions because
    /// the buckets store positions into it.
    /// </summary>
    private void QuestionPrecalculations()
    {
        // Clearing first keeps a repeated call from adding each position twice.
        this.mQuestionIndexes.Clear();
        for (int i = 0; i < this.mQuestionIndexesForDifficultyLevels.Count; i++)
        {
            this.mQuestionIndexesForDifficultyLevels[i].Clear();
        }
        for (int i = 0; i < this.mQuestionIndexesForSubjects.Count; i++)
        {
            this.mQuestionIndexesForSubjects[i].Clear();
        }
        for (int i = 0; i < this.mQuestionIndexesForSubjectsAndDifficulties.Count; i++)
        {
            for (int j = 0; j < this.mQuestionIndexesForSubjectsAndDifficulties[i].Count; j++)
            {
                this.mQuestionIndexesForSubjectsAndDifficulties[i][j].Clear();
            }
        }

        int difficulty = 0;
        int subject = 0;
        for (int i = 0; i < this.mQuestions.Count; i++)
        {
            this.mQuestionIndexes.Add(i);

            difficulty = (int)this.mQuestions[i].GetDifficultyLevel();
            // The range checks leave out of the buckets any question whose difficulty or subject
            // value falls outside the bucket counts; it still appears in mQuestionIndexes, so it
            // can be drawn only when no filter is given.
            if ((difficulty >= 0) && (difficulty < this.mQuestionIndexesForDifficultyLevels.Count))
            {
                this.mQuestionIndexesForDifficultyLevels[difficulty].Add(i);
            }

            subject = (int)this.mQuestions[i].GetSubject();
            if ((subject >= 0) && (subject < this.mQuestionIndexesForSubjects.Count))
            {
                this.mQuestionIndexesForSubjects[subject].Add(i);
            }

            // The combined bucket needs both values in range; for example, difficulty 1 and
            // subject 3 add the position to [1][3].
            if ((difficulty >= 0) && (difficulty < this.mQuestionIndexesForSubjectsAndDifficulties.Count) && (subject >= 0) && (subject < this.mQuestionIndexesForSubjectsAndDifficulties[difficulty].Count))
            {
                this.mQuestionIndexesForSubjectsAndDifficulties[difficulty][subject].Add(i);
            }
        }
    }

    /// <summary>
    /// Converts sub and sup tag contents to Unicode digits, then strips markup fragments, collapses
    /// runs of spaces and trims the end.
    /// </summary>
    private string cleanString(string source)
    {
        // ProcessString must run before the removals below, which delete the sub and sup tags it
        // looks for.
        source = ProcessString(source);
        // Each entry is removed everywhere, in list order, so the longer span and div tags are
        // removed whole before the bare > and quote entries near the end would split them.
        string[] list = new string[] {"<p>", "</p>",
                                    "<span style=\"background-color: rgba(255, 255, 255, 0);\">", "</span>",
                                    "<div class=\"text-wrap\" style=\"min-height: 18px;\">\u00A0</div> <div class=\"result-footer\" style=\"height: 33px;\">\u00A0</div>",
                                    "<span style=\"font-size: xx-small;\">",
                                    "<sub>", "</sub>", "<sup>", "</sup>", "&#10;", "&#xA;", "\t", "\t",
                                    "<strong>", "</strong>", "<a", "</a>", "href=", ">", "&quot;", "\""};
        
        foreach (string value in list)
        {
            source = source.Replace(value, "");
        }
        // Repeated halving: four spaces become two, then one.
        while (source.IndexOf("  ") != -1)
        {
            source = source.Replace("  ", " ");
        }
        // Only trailing whitespace goes; leading spaces stay.
        source = source.TrimEnd();
        return source;
    }

    //Replaces sub and superindexes for unicodes
    private string ProcessString(string source)
    {
        // Example: "H<sub>2</sub>O" becomes "H₂O", since "2" is the odd part.
        if(source.Contains("<sub>"))
        {
            string[] separators = new string[] {"<sub>", "</sub>"};            
            // Splitting on the tag pairs leaves text outside the tags at even positions and inside
            // at odd positions. Empty parts are kept for that: "<sub>2</sub>O" becomes
            // ["","2","O"].
            string[] stringParts = source.Split(separators, StringSplitOptions.None);
            for(int i = 0; i < stringParts.Length; i++)
            {
                // With a tag left unclosed, the text after it is the last odd part and is
                // converted to the end: "x<sub>2" gives "x₂".
                if (i % 2 == 1)
                {
                    stringParts[i] = SubindexString(stringParts[i]);
                }
            }
            source = "";
            for(int i = 0; i < stringParts.Length; i++)
            {
                source += stringParts[i];
            }
        }
        // Runs on the output of the sub pass, so a string with both tags gets both conversions.
        if(source.Contains("<sup>"))
        {
            string[] separators = new string[] {"<sup>", "</sup>"};
            string[] stringParts = source.Split(separators, StringSplitOptions.None);
            for(int i = 0; i < stringParts.Length; i++)
            {
                if (i % 2 == 1)
                {
                    stringParts[i] = SuperindexString(stringParts[i]);
                }
            }

            source = "";
            for(int i = 0; i < stringParts.Length; i++)
            {
                source += stringParts[i];
            }
        }
        return source;
    }

    //Unicode conversion
    private string SubindexString(string source)
    {
        // Each Replace swaps every occurrence of one digit for its subscript form and leaves other
        // characters alone, so "12a" becomes "₁₂a".
        for (int i = 0;i < source.Length; i++)
        {
            source = source.Replace('0', '₀');
            source = source.Replace('1', '₁');
            source = source.Replace('2', '₂');
            source = source.Replace('3', '₃');
            source = source.Replace('4', '₄');
            source = source.Replace('5', '₅');
            source = source.Replace('6', '₆');
            source = source.Replace('7', '₇');
            source = source.Replace('8', '₈');
            source = source.Replace('9', '₉');
        }
        return source;
    }

    //Unicode conversion
    private string SuperindexString(string source)
    {
        for (int i = 0; i < source.Length; i++)
        {
            // Same for superscripts, including minus and plus, so "2-" gives "²⁻".
            source = source.Replace('0', '⁰');
            source = source.Replace('1', '¹');
            source = source.Replace('2', '²');
            source = source.Replace('3', '³');
            source = source.Replace('4', '⁴');
            source = source.Replace('5', '⁵');
            source = source.Replace('6', '⁶');
            source = source.Replace('7', '⁷');
            source = source.Replace('8', '⁸');
            source = source.Replace('9', '⁹');
            source = source.Replace('-', '⁻');
            source = source.Replace('+', '⁺');
        }
        return source;
    }

    /// <summary>
    /// Maps the enum names the writers store back to DifficultyLevel; anything else, including a
    /// missing attribute that comes in as null, logs an error and returns DIFFICULTY_LEVEL_NONE.
    /// </summary>
    private Question.DifficultyLevel GetDifficultyLevel(string difficulty)
    {
        switch (difficulty)
        {           
            case "DIFFICULTY_LEVEL_EASY":
                return Question.DifficultyLevel.DIFFICULTY_LEVEL_EASY;
            case "DIFFICULTY_LEVEL_MEDIUM":
                return Question.DifficultyLevel.DIFFICULTY_LEVEL_MEDIUM;
            case "DIFFICULTY_LEVEL_HARD":
                return Question.DifficultyLevel.DIFFICULTY_LEVEL_HARD;
            case "DIFFICULTY_LEVEL_PRIMARY_SCHOOL":
                return Question.DifficultyLevel.DIFFICULTY_LEVEL_PRIMARY_SCHOOL;
            case "DIFFICULTY_LEVEL_IMPOSSIBLE":
                return Question.DifficultyLevel.DIFFICULTY_LEVEL_IMPOSSIBLE;
            default:
                Debug.LogError("Unknown difficulty level!");
                return Question.DifficultyLevel.DIFFICULTY_LEVEL_NONE;
        }
    }

    /// <summary>
    /// Maps Subject names the same way, matching exact, case-sensitive names; an unknown or null
    /// theme logs an error and returns SUBJECT_NONE.
    /// </summary>
    private Question.Subject GetSubjectFromTheme(string theme)
    {
        switch (theme)
        {
            case "SUBJECT_CHEMISTRY":
                return Question.Subject.SUBJECT_CHEMISTRY;
            case "SUBJECT_MATERIALS":
                return Question.Subject.SUBJECT_MATERIALS;
            case "SUBJECT_INSTITUTIONAL":
                return Question.Subject.SUBJECT_INSTITUTIONAL;
            case "SUBJECT_ASTRONOMY":
                return Question.Subject.SUBJECT_ASTRONOMY;
            case "SUBJECT_BIOLOGY":
                return Question.Subject.SUBJECT_BIOLOGY;
            case "SUBJECT_GEOLOGY":
                return Question.Subject.SUBJECT_GEOLOGY;
            case "SUBJECT_MATHEMATICS":
                return Question.Subject.SUBJECT_MATHEMATICS;
            case "SUBJECT_NANOMATERIALS":
                return Question.Subject.SUBJECT_NANOMATERIALS;
            case "SUBJECT_QUIZ":
                return Question.Subject.SUBJECT_QUIZ;
            case "SUBJECT_EXTRA":
                return Question.Subject.SUBJECT_EXTRA;
            case "SUBJECT_PERIODIC_TABLE":
                return Question.Subject.SUBJECT_PERIODIC_TABLE;
            case "SUBJECT_FEMALE_RESEARCHER":
                return Question.Subject.SUBJECT_FEMALE_RESEARCHER;
            case "SUBJECT_PHYSICS":
                return Question.Subject.SUBJECT_PHYSICS;
            case "SUBJECT_ENVIRONMENT":
                return Question.Subject.SUBJECT_ENVIRONMENT;
            case "SUBJECT_ENERGY":
                return Question.Subject.SUBJECT_ENERGY;                
            case "SUBJECT_NANOTECHNOLOGY":
                return Question.Subject.SUBJECT_NANOTECHNOLOGY;
            case "SUBJECT_ENOLOGY":
                return Question.Subject.SUBJECT_ENOLOGY;
            case "SUBJECT_ADULTS":
                return Question.Subject.SUBJECT_ADULTS;
            case "SUBJECT_PRIMARY_SCHOOL":
                return Question.Subject.SUBJECT_PRIMARY_SCHOOL;
            case "SUBJECT_EVOLUTION":
                return Question.Subject.SUBJECT_EVOLUTION;
            case "SUBJECT_OCEANOGRAPHY":
                return Question.Subject.SUBJECT_OCEANOGRAPHY;
            default:
                Debug.LogError("Unknown subject!");
                return Question.Subject.SUBJECT_NONE;
        }

    }

    /// <summary>
    /// Appends one sampled character, so each question adds five: one from the wording and one from
    /// each of four answers. Question 1 with wording "H2O is?" (7 chars) samples index 1 % 7 = 1,
    /// which is '2', and an answer "Oxygen" (6 chars) at offset 2 adds 'y'.
    /// </summary>
    private void AddToCheckCode(char character)
    {
        mCheckCode += character.ToString();
    }
}
