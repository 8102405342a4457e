/// <summary>
/// 题型, 与题库web_note的type列一致
/// </summary>
public enum QuestionType
{
	RightOrWrong = 0,	//判断
	Single = 1,			//单选
	Multi = 2			//多选
}
