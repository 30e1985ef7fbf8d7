/// <summary>
/// Changes the secret question and answer. RequestChangeQuestion holds its endpoint in URL, and the
/// reply carries only a success int.
/// </summary>
public class RegisterChangeQuestionModel : BaseModel {
	
	public RegisterChangeQuestionModel.Param result = new RegisterChangeQuestionModel.Param();
	
	public class Param {
		public int success;
		
	}

    public class RequestChangeQuestion
    {
        public static string URL = "ajax/regist/changesecretquestion";

        public int secretQuestionType;
        public string secretQuestionAnswer;
    }
}
