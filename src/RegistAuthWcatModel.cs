/*
 * Response for the authwcat sign-in endpoint: a success int, explore flags and lKeys. It also
 * carries a follow-match flag that counts as enabled only when it equals 1.
 */
using System.Collections.Generic;
public class RegistAuthWcatModel : BaseModel {
	// ログイン認証（WCAT）
	public static string URL = "ajax/regist/authwcat";
	
	public RegistAuthWcatModel.Param result = new RegistAuthWcatModel.Param();
	
	public class Param {
        public int success;
		public bool isExploreOpen;
		public bool exploreTutorial;

		public List<string> lKeys;

		//フォローマッチが有効化？
		public int enableFollowMatch;
		public bool IsEnableFollowMatch {
			get {
				return (1 == this.enableFollowMatch);
			}
		}
	}
}
