/*
 * Collects the client's relative endpoint paths as string constants, grouped by service in nested
 * classes. Every value starts with "/" and holds no host. Tokens in braces, such as {AGENTKEY},
 * {TOKEN}, {LANGUAGECODE} or {FROMDATE}, are not filled in here, so each one must be replaced
 * before a request is sent. Several names share one path string, so the name alone does not tell
 * requests apart.
 */
using UnityEngine;

public class inc_path : MonoBehaviour
{

  //UPDAPP や LFPTcAPI など異なるサービスにリクエストを投げる際はドメインも変わるのでログイン画面更新などでドメインの更新が出来ない。
  //そのため、追加のエンドポイントもドメインからパス以外が書かれており、必ずbaseURL + updapp__local などを引数に渡してから使用する。
  public const string updapp__mobile_skin = "/updapp/mobile-skin.json";


  //AccountService
  public class accountService
  {

    //forgot-password forgot-credentialと違い、ログインを促す文言のLightBoxの代わりに表示されるOkCancelのボタンを押した時に次のページへ進むように文言を渡すだけ
    public const string changePassword = "/frontend/credential/change";

    /// <summary>
    /// The only accountService path under /api/. The others sit under /frontend/, /agent/ or
    /// /stub/.
    /// </summary>
    public const string changeUserInfo = "/api/profile";
    //forgot-password
    public const string checkToSignup = "/agent/{AGENTKEY}/signup";
    public const string forgotPassword = "/frontend/credential/forgot";
    public const string authorize = "/agent/{AGENTKEY}/authorize";
    public const string getIgsToken = "/agent/{AGENTKEY}/legacy-token";
    public const string loginForST = "/agent/{AGENTKEY}/account/login";
    public const string login = "/frontend/login";
    public const string logout = "/frontend/logout";
    /// <summary>
    /// Same path string as checkToSignup.
    /// </summary>
    public const string getSignUpCode = "/agent/{AGENTKEY}/signup";
    /// <summary>
    /// Carries its own query string. {SIGNUP-CODE} is the only placeholder here written with a
    /// hyphen.
    /// </summary>
    public const string signUpPut = "/stub/stub-signup.json?signupcode={SIGNUP-CODE}";
    /// <summary>
    /// getProfile and setProfile hold the same path.
    /// </summary>
    public const string getProfile = "/frontend/profile";
    public const string setProfile = "/frontend/profile";
    public const string checkReCapcha = "/frontend/recaptcha/check";
    public const string getAgentAttributes = "/frontend/attributes";
    public const string postRunningProcessData = "/frontend/running-executables";
    public const string getRestrictedApps = "/frontend/restricted-app";
    /// <summary>
    /// {TOKEN} sits inside the path, before /confirm. postConfirm in configurationService has the
    /// same shape.
    /// </summary>
    public const string postwTermsAndConditions = "/frontend/terms-and-conditions/{TOKEN}/confirm";

    public const string postVerifyOTP = "/agent/{AGENTKEY}/account/verify-otp";
  }

  //CashService
  public class cashService
  {
    // キャッシュ残高を取得
    public const string cashBalance = "/frontend/balance";
    //transactionHistory履歴
    public const string transactionHistory = "/frontend/histories/transactions";
  }

  //bonusService class in workflow
  public class nonCashService
  {

    public const string getBonusDeposit = "/frontend/bonuses/first-deposit";

    // play money残高を取得
    public const string playMoney = "/frontend/balance/charge-play-money";
  }
  //JackpotService
  public class jackpotService
  {
    public const string winnerHistory = "/frontend/histories/recent-winners";
  }

  public class systemSettingService
  {
    /**
    * 　アカウント作成画面, 対応言語リスト, バナー, ゲームメニュー, ステータスコンフィグなど, ドメインの更新が必要なResourceのドメインをApiGateway からFileStorage に変更
    */
    public const string getSupportedLanguages = "/config/language-config.json";

  }

  /// <summary>
  /// Paths under /config/, /lang/ and /status-config/ name JSON files, and {LANGUAGECODE} fills a
  /// path segment rather than a query value. The rest are /frontend/ routes, and setPreference
  /// shares its path with getPreferenceAll.
  /// </summary>
  public class configurationService
  {

    public const string setPreference = "/frontend/preference";
    //getPreferenceAllとちがって複数のPreferenceをグループで扱えるよう、ネームスペース階層レベルの複数要素返す
    public const string getPreferenceAll = "/frontend/preference";
    /**
    * 　アカウント作成画面, 対応言語リスト, バナー, ゲームメニュー, ステータスコンフィグなど, ドメインの更新が必要なResourceのドメインをApiGateway からFileStorage に変更
    */
    public const string banner = "/config/banner-config.json";
    /**
    * 　アカウント作成画面, 対応言語リスト, バナー, ゲームメニュー, ステータスコンフィグなど, ドメインの更新が必要なResourceのドメインをApiGateway からFileStorage に変更
    */
    public const string gameMenu = "/lang/{LANGUAGECODE}/game-menu.json";
    /**
    * 　アカウント作成画面, 対応言語リスト, バナー, ゲームメニュー, ステータスコンフィグなど, ドメインの更新が必要なResourceのドメインをApiGateway からFileStorage に変更
    */
    public const string getStatusConfig = "/status-config/status-config.json";
    /**
    * 　アカウント作成画面, 対応言語リスト, バナー, ゲームメニュー, ステータスコンフィグなど, ドメインの更新が必要なResourceのドメインをApiGateway からFileStorage に変更
    */
    public const string pushLoginInfo = "/config/login-config.json";

    //individual-messaging
    public const string postConfirm = "/frontend/individual-messaging/{TOKEN}/confirm";


    //play-restriction for demo user
    public const string getPlayRestriction = "/frontend/play-restriction";
    /// <summary>
    /// Read and put share one path, and account deletion adds /account.
    /// </summary>
    public const string putPlayRestriction = "/frontend/play-restriction";
    public const string deletePlayRestrictionAccount = "/frontend/play-restriction/account";
  }

  public class handhistoryService
  {
    /// <summary>
    /// Placeholders sit in the query string, so values containing &amp;, = or spaces must be
    /// URL-encoded when substituted.
    /// </summary>
    public const string handList = "/frontend/histories/entries?from={FROMDATE}&to={ENDDATE}&play_types={PLAYTYPE}";
    public const string handSave = "/frontend/histories/hands?save_as={SAVE_AS}&hand_numbers={HAND_NUMBERS}";
    /// <summary>
    /// Adds {ATTRIBUTES} to the date and play-type filters that handList uses.
    /// </summary>
    public const string handSaveByDate = "/frontend/histories/hands?save_as={SAVE_AS}&from={FROMDATE}&to={ENDDATE}&play_types={PLAYTYPE}&attributes={ATTRIBUTES}";
    /// <summary>
    /// overviewWithHandNumber and detailsWithHandNumber differ only in their last path segment, and
    /// both take {HAND_NUMBERS}.
    /// </summary>
    public const string overviewWithHandNumber = "/frontend/histories/hands/overview?hand_numbers={HAND_NUMBERS}";
    public const string detailsWithHandNumber = "/frontend/histories/hands/details?hand_numbers={HAND_NUMBERS}";
  }

  public class messageCenterService
  {
    public const string fetchMessage = "/frontend/client-message";
    /// <summary>
    /// Same path as fetchMessage plus the read_numbers query.
    /// </summary>
    public const string readMessage = "/frontend/client-message?read_numbers={READ_MSG_NUMBERS}";
  }
  //url違い
  public class common
  {
    public const string block = "/api/block.php"; //ゲームログ記録のエンドポイント
    /// <summary>
    /// Every common path except postClientReport points at a .json or .php resource under /api/.
    /// </summary>
    public const string monit = "/api/monit.json";
    public const string systemWide = "/api/systemwide.json";
    public const string recapchaResult = "/api/recapchaResult.php";
    //Client Report
    public const string postClientReport = "/frontend/client-report";
  }

  public class bcris
  {
    /// <summary>
    /// The only member of bcris, and a .php resource like the common ones.
    /// </summary>
    public const string createAuthTicket = "/api/createAuthTicket.php";
  }

}
