/*
 * Builds the descriptions of the client's HTTP requests. GetHttpPre picks a base address from
 * GlobalConfig.DebugType and an HttpUrlTypes value. Most request methods append a route to that
 * base and return a new Dictionary: its "url" entry holds the full address and its other entries
 * are the request parameters. Some methods return a finished URL string instead, either for static
 * JSON files keyed by UserInfo.User.business_id or for the external sketchpad API with
 * GlobalConfig.NetPadCode; the sketchpad delete and save bodies have no "url" and pair with those
 * URL methods. Nothing is cached, so each call reads GlobalConfig and UserInfo as they stand.
 */
using System;
using System.Collections.Generic;
using DalviTra;

public class HttpParam
{
    /// <summary>
    /// 获取http的URL
    /// </summary>
    /// <param name="httpUrlType"></param>
    /// <returns></returns>
	public static string GetHttpPre(HttpUrlTypes httpUrlType = HttpUrlTypes.Education)
    {
        // Three environments are chosen by GlobalConfig.DebugType: Debug, Test, and every other
        // value, which falls through to the production addresses in the last branch. Within each
        // branch the HttpUrlTypes value picks the host. Callers concatenate a route directly after
        // the result, so each non-empty base ends with a slash.
        if (GlobalConfig.DebugType == HttpDebugType.Debug)
        {
            switch (httpUrlType)
            {
                // The Debug bases carry a port plus a path prefix in front of the service root, so
                // a route such as "oauth/token" is appended after that prefix.
                case HttpUrlTypes.Oauth:
                    return "http://203.0.113.10:8113/debug-8080/zhloauth2-api-project/";
                case HttpUrlTypes.Education:
                    return "http://203.0.113.10:8113/debug-8099/lorlanor-english/api/";
                case HttpUrlTypes.FileUpload:
                    return "https://files.example/";
                // In Debug the two Temp types give an empty base, so a request built with them
                // would hold only the bare route.
                case HttpUrlTypes.TempOauthDebug:
                    return "";
                case HttpUrlTypes.TempEducationDebug:
                    return "";
                // Any HttpUrlTypes value not listed gives an empty string rather than throwing, so
                // the resulting "url" is only the route text.
                default:
                    return "";
            }
        }
        else if (GlobalConfig.DebugType == HttpDebugType.Test)
        {
            // The Test bases differ from Debug only in host, port and prefix; FileUpload resolves
            // to the same address in every environment.
            switch (httpUrlType)
            {
                case HttpUrlTypes.Oauth:
                    return "http://203.0.113.20:8081/zhloauth2-api-project/";
                case HttpUrlTypes.Education:
                    return "http://203.0.113.20:8098/api/";
                case HttpUrlTypes.FileUpload:
                    return "https://files.example/";
                case HttpUrlTypes.TempOauthDebug:
                    return "";
                case HttpUrlTypes.TempEducationDebug:
                    return "";
                default:
                    return "";
            }
        }
        else
        {
            // In production the Temp types share their case labels with Oauth and Education, so
            // they resolve to the real services instead of an empty base.
            switch (httpUrlType)
            {
                case HttpUrlTypes.Oauth:
                case HttpUrlTypes.TempOauthDebug:
                    return "https://oauth.example/";
                case HttpUrlTypes.Education:
                case HttpUrlTypes.TempEducationDebug:
                    return "https://education.example/api/";
                case HttpUrlTypes.FileUpload:
                    return "https://files.example/";
                default:
                    return "";
            }
        }
    }


    /// <summary>
    /// 获取Md5值，用于发送和接受http的时候调用
    /// </summary>
    /// <param name="pwdText"></param>
    /// <returns></returns>
    private static string GetMd5(string pwdText)
    {
        // The hash from DataHelper.Md5 is upper-cased here. LoginRequest, RegisterAccount and
        // ChangePassword all pass passwords through this one method, so the server always gets the
        // same form. GetWordListByKey calls DataHelper.Md5 directly and does not upper-case.
        return DataHelper.Md5(pwdText).ToUpper();
    }




    /// <summary>
    /// 登录账号请求URL
    /// </summary>
    /// <param name="account"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public static Dictionary<string, object> LoginRequest(string account, string password)
    {
        // Uses the Oauth base, not Education, and sends a password grant. Only the password is
        // hashed; the client id, secret and scope come from GlobalConfig as they are.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Oauth)+"oauth/token"},
            { "username",  account },
            { "password",  GetMd5(password) },
            { "grant_type",  "password" },
            { "scope",  GlobalConfig.SCOPE_NAME },
            { "client_secret",  GlobalConfig.CLIENT_SECRET },
            { "client_id",  GlobalConfig.CLIENT_ID }
        };
    }



    /// <summary>
    /// 获取用户信息接口
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetUserInfo()
    {
        // Unlike most Education requests, this one also sends GlobalConfig.APP_ID with the call.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"information/userinfo/getteacherinfo"},
            { "app_id", GlobalConfig.APP_ID }
        };
    }



    /// <summary>
    /// 获取省份数据
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetProvinceInfo()
    {
        // Takes no parameters; the dictionary holds only the endpoint.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"resource/area/getprovinceinfo"}
        };
    }



    /// <summary>
    /// 获取市数据
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetCityInfo(long code)
    {
        // Takes a province code, presumably one read from the GetProvinceInfo result, and sends it
        // as "province_code".
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"resource/area/getcityinfo"},
            { "province_code", code }
        };
    }



    /// <summary>
    /// 获取区数据
    /// </summary>
    /// <param name="code"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetAreaInfo(long code)
    {
        // The area lookup is keyed by the city code, so the city must be known first.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"resource/area/getareainfo"},
            { "city_code", code }
        };
    }




    /// <summary>
    /// 获取学校数据
    /// </summary>
    /// <param name="cityCode"></param>
    /// <param name="areaCode"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetSchoolInfo(long cityCode, long areaCode, SchoolType branch_type = SchoolType.PrimarySchool)
    {
        // The enum is sent as its integer value; leaving branch_type out sends the value of
        // SchoolType.PrimarySchool.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"resource/school/getschoolinfo"},
            { "city_code", cityCode },
            { "area_code", areaCode },
            { "branch_type", (int)branch_type }
        };
    }



    /// <summary>
    /// 发送验证码请求
    /// </summary>
    /// <param name="phone"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SendPhoneCode(String phone, SendCodeType type)
    {
        // The SendCodeType is cast to int for "type". VerifyPhoneCode sends the same phone and
        // type values, so the two calls should use the same type.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"message/security/applyregist"},
            { "phone", phone },
            { "type", (int)type }
        };
    }





    /// <summary>
    /// 验证短信验证码
    /// </summary>
    /// <param name="phone"></param>
    /// <param name="code"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public static Dictionary<string, object> VerifyPhoneCode(String phone, String code, SendCodeType type)
    {
        // The phone and type should match the earlier SendPhoneCode call; the code is sent as the
        // user typed it.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"message/security/checkmsgcode"},
            { "phone", phone },
            { "code", code },
            { "type", (int)type }
        };
    }
















    /// <summary>
    /// 注册账号请求
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="code"></param>
    /// <param name="password"></param>
    /// <param name="teacher_type"></param>
    /// <param name="name"></param>
    /// <param name="province_code"></param>
    /// <param name="province_name"></param>
    /// <param name="city_code"></param>
    /// <param name="city_name"></param>
    /// <param name="area_code"></param>
    /// <param name="area_name"></param>
    /// <param name="school_id"></param>
    /// <param name="school_name"></param>
    /// <param name="school_type"></param>
    /// <returns></returns>
    public static Dictionary<string, object> RegisterAccount(long uid, string code, string password, UserSubject teacher_type,
        string name, long province_code, string province_name, long city_code, string city_name, 
        long area_code, string area_name, long school_id, string school_name, 
        SchoolType school_type = SchoolType.PrimarySchool)
    {
        // The password is hashed with GetMd5 like in LoginRequest. teacher_type goes out as
        // "subject_id" and school_type as "school_type", both as ints. The province, city and area
        // are each sent as a code plus a display name.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"information/userinfo/submitteacherinfo"},
            { "user_id", uid },
            { "code", code },
            { "password", GetMd5(password) },
            { "subject_id", (int)teacher_type },
            { "real_name", name },
            { "province_code", province_code },
            { "province_name", province_name },
            { "city_code", city_code },
            { "city_name", city_name },
            { "area_code", area_code },
            { "area_name", area_name },
            { "school_id", school_id },
            { "school_name", school_name },
            { "school_type", (int)school_type }
        };
    }




    /// <summary>
    /// 修改密码
    /// </summary>
    /// <param name="uid"></param>
    /// <param name="code"></param>
    /// <param name="newPassword"></param>
    /// <returns></returns>
    public static Dictionary<string, object> ChangePassword(object uid, object code, object newPassword)
    {
        // Parameters are typed as object, but newPassword is cast to string before hashing, so
        // passing any other type throws InvalidCastException. uid and code are passed through
        // unchanged.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"message/security/updateforgetpassword"},
            { "user_id", uid },
            { "code", code },
            { "new_password", GetMd5((string)newPassword) }
        };
    }




    /// <summary>
    /// 获取班级信息
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetClassInfo()
    {
        // Takes no parameters; only the endpoint is sent.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"group/classmanage/getclasslistbyuid"},
        };
    }








    /// <summary>
    /// 获取学生信息
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetStudentInfo(int classId)
    {
        // The two flags are fixed: 1 asks for phone info and 0 leaves out evaluations.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/student/getgroupstudentlist"},
            { "class_id", classId},
            { "need_phone_info", 1},
            { "need_evaluates", 0}
        };
    }






    /// <summary>
    /// 图片名称获取数据
    /// </summary>
    /// <returns></returns>
	public static string PictureCatalogsRequestModel()
    {
        // Returns a plain URL, not a dictionary. It reads UserInfo.User, so a user must be loaded
        // first. When book_type is 1 the folder name gets "_beginone" appended after the business
        // id.
        return "https://teacher.example/resource/other/picture/bid_" + UserInfo.User.business_id + (UserInfo.User.book_type == 1 ? "_beginone" : "") + "/data_key.json";
    }






    /// <summary>
    /// 教材版本信息
    /// </summary>
    /// <returns></returns>
    public static string PublisherBookInfoRequestModel()
    {
        // Same per-business folder scheme as PictureCatalogsRequestModel, but with no book_type
        // suffix.
        return "https://teacher.example/resource/other/config/bid_" + UserInfo.User.business_id + "/book_config_key.json";
    }







    /// <summary>
    /// 获取单本书的信息
    /// </summary>
    /// <returns></returns>
    public static string GetBookInfo(int grade, int volume, int type)
    {
        // The file name joins grade, volume and type with underscores. "_beginone" is added only
        // when type is 1 and the user's book_type is also 1. Example: grade 3, volume 1, type 1
        // and book_type 1 give "3_1_1_pageinfo_beginone_key.json"; type 2 gives
        // "3_1_2_pageinfo_key.json".
        return "https://teacher.example/resource/other/pageinfo/bid_" + UserInfo.User.business_id + "/" + grade + "_" + volume + "_" + type + "_pageinfo" + (type == 1 && UserInfo.User.book_type == 1 ? "_beginone" : "") + "_key.json";
    }





    /// <summary>
    /// 获取版本信息
    /// </summary>
    /// <returns></returns>
    public static string GetVersionInfo()
    {
        // A fixed address that needs no user data, so it can be called before UserInfo.User is
        // set.
        return "https://teacher.example/resource/other/CommonConfig_key.json";
    }




    /// <summary>
    /// 搜索一个词获取相关数据
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetWordListByKey(string key)
    {
        // Always asks for the first page of 20 results. "sign" is the MD5 of the key joined with a
        // fixed suffix; it is not upper-cased, unlike GetMd5, so it must match what the server
        // computes.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"course/inner/getwordlistbykey"},
            { "key", key },
            { "page_no", 0 },
            { "page_size", 20 },
            { "sign", DataHelper.Md5(key + "&SIGN_SALT_PLACEHOLDER") }
        };
    }





    /// <summary>
    /// 奖励金币学生
    /// </summary>
    /// <param name="rewardList"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GoldReward(List<RewardModel> rewardList)
    {
        // Each RewardModel becomes its own dictionary, in the input order; an empty list sends an
        // empty reward_student_list.
        List<Dictionary<string, object>> reward_student_list = new List<Dictionary<string, object>>();
        foreach (RewardModel model in rewardList)
        {
            // gold_count is multiplied by 100 before sending, so 3 becomes 300. add_time is sent
            // under the name "reward_time".
            reward_student_list.Add(new Dictionary<string, object>
            {
                { "sid", model.sid },
                { "gold_count", model.gold_count*100 },
                { "class_id", model.class_id },
                { "reward_time", model.add_time }
            });
        }
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/reward/rewardstudentgold"},
            { "reward_student_list", reward_student_list }
        };
    }




    /// <summary>
    /// 获取点评类型
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetEvaluateTypes()
    {
        // Takes no parameters; only the endpoint is sent.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/score/getscoretypelist"},
        };
    }





    /// <summary>
    /// 点评学生
    /// </summary>
    /// <param name="evaluateList"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitEvaluates(List<EvaluateModel> evaluateList)
    {
        // Each EvaluateModel maps to one entry. model.score is renamed to "add_score" and the
        // other fields keep their names.
        List<Dictionary<string, object>> submit_list = new List<Dictionary<string, object>>();
        foreach (EvaluateModel model in evaluateList)
        {
            submit_list.Add(new Dictionary<string, object>
            {
                { "class_id", model.class_id },
                { "sid", model.sid },
                { "type_id", model.type_id },
                { "add_score", model.score },
                { "add_time", model.add_time }
            });
        }
        // All evaluations go in one batch request under "submit_list".
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/score/submituserscorebatch"},
            { "submit_list", submit_list }
        };
    }




    /// <summary>
    /// 获取学生奖惩数据
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetEvaluateInfo(int sid)
    {
        // Asks for the score info of one student id.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/score/getuserscoreinfo"},
            { "sid",  sid}
        };
    }






    /// <summary>
    /// 上传课堂使用时间log
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUseLog(long startTime, long endTime)
    {
        // Each time is wrapped in a one-element list, so one call reports a single span. "type" is
        // always 3.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/teacher/submituselog"},
            { "begin_times", new List<long>{startTime} },
            { "end_times", new List<long>{endTime} },
            { "type", 3 },
        };
    }







    /// <summary>
    /// 获取领航的书本级别
    /// </summary>
    /// <param name="subjectType"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetKoreaBookLevelList(UserSubject subjectType)
    {
        // series_id depends only on the subject: Chinese gives 4, English gives 3, and any other
        // subject leaves 0. GetKoreaBookList and GetKoreaBookInfo repeat the same mapping, so a
        // change must be made in all three.
        var series_id = 0;
        if (subjectType == UserSubject.Chinese)
        {
            series_id = 4;
        }
        else if (subjectType == UserSubject.English)
        {
            series_id = 3;
        }

        // The subject is sent twice: as its enum int in "subject_id" and through the series_id
        // worked out above.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"koreabook/book/getkoreabooklevellist"},
            { "subject_id", (int)subjectType },
            { "series_id", series_id }
        };
    }






    /// <summary>
    /// 根据书本的等级，获取书本列表
    /// </summary>
    /// <param name="korea_book_level_id"></param>
    /// <param name="subjectType"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetKoreaBookList(int korea_book_level_id, UserSubject subjectType)
    {
        // Same subject-to-series mapping as GetKoreaBookLevelList: Chinese 4, English 3, else 0.
        var series_id = 0;
        if (subjectType == UserSubject.Chinese)
        {
            series_id = 4;
        }
        else if (subjectType == UserSubject.English)
        {
            series_id = 3;
        }
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"koreabook/book/getkoreabooklist"},
            { "korea_book_level_id", korea_book_level_id },
            { "subject_id", (int)subjectType },
            { "series_id", series_id }
        };
    }




    /// <summary>
    /// 获取单本书的信息
    /// </summary>
    /// <param name="korea_book_id"></param>
    /// <param name="subjectType"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetKoreaBookInfo(int korea_book_id, UserSubject subjectType)
    {
        // Same subject-to-series mapping again: Chinese 4, English 3, else 0.
        var series_id = 0;
        if (subjectType == UserSubject.Chinese)
        {
            series_id = 4;
        }
        else if (subjectType == UserSubject.English)
        {
            series_id = 3;
        }
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"koreabook/book/getkoreabookinfo"},
            { "korea_book_id", korea_book_id },
            { "subject_id", (int)subjectType },
            { "series_id", series_id }
        };
    }





    /// <summary>
    /// 获取百度翻译的数据
    /// </summary>
    /// <param name="word"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetTranslationData(string word)
    {
        // The word goes out under "text"; the translation itself is fetched by the Education
        // server.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"resource/book/getbaidutranslateresult"},
            { "text", word}
        };
    }




    /// <summary>
    /// 获取网络画笔需要的code
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetNetPadCode()
    {
        // "type" is always 2. The returned code is what GlobalConfig.NetPadCode must hold before
        // the sketchpad URL methods below are built.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "thirdparty/networksketchpad/getauthorization"},
            { "type", 2 }
        };
    }



    /// <summary>
    /// 获取一个汉字的信息
    /// </summary>
    /// <param name="character"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetChineseCharacterInfo(string character)
    {
        // The route is just "character" under the Education base, with no module prefix.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "character"},
            { "character", character}
        };
    }





    /// <summary>
    /// 获取一个词的详细信息
    /// </summary>
    /// <param name="word_list"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetWordInfoDetail(List<string> word_list)
    {
        // A whole list of words is sent in one request, unchanged.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "ketangbao/wordinfo/getwordinfodetail"},
            { "word_list", word_list}
        };
    }



    /// <summary>
    /// 获取网络画笔课件收藏网址
    /// </summary>
    /// <returns></returns>
    public static string GetMyNetPadURL(int pageSize, int pageNo)
    {
        // Note the order: pageSize is the first parameter but goes in the last placeholder.
        // Example: pageSize 20 and pageNo 1 give "pageNo=1&pageSize=20". The code is read from
        // GlobalConfig.NetPadCode when called.
        return string.Format("https://www.netpad.net.cn/openAPI/api/v2/user/resources?code={0}&pageNo={1}&pageSize={2}", GlobalConfig.NetPadCode, pageNo, pageSize);
    }


    /// <summary>
    /// 获取网络画笔课件分类信息
    /// </summary>
    /// <returns></returns>
    public static string GetNetPadResource()
    {
        // Lists the sketchpad categories; the only parameter is the current NetPadCode.
        return string.Format("https://www.netpad.net.cn/openAPI/api/v2/assorts?code={0}", GlobalConfig.NetPadCode);
    }




    /// <summary>
    /// 获取某个分类下的网络画笔课件收藏网址
    /// </summary>
    /// <returns></returns>
    public static string GetNetPadCategoryURL(string id, int pageSize, int pageNo)
    {
        // The category id goes in the path and paging goes in the query, with the same reversed
        // order as GetMyNetPadURL (pageNo before pageSize).
        return string.Format("https://www.netpad.net.cn/openAPI/api/v2/assorts/{0}/resources?code={1}&pageNo={2}&pageSize={3}", id, GlobalConfig.NetPadCode, pageNo, pageSize);
    }





    /// <summary>
    /// 获取网络画笔删除地址
    /// </summary>
    /// <returns></returns>
    public static string GetDeleteNetPadURL(int id)
    {
        // The id goes in the path with no code; DeleteNetPadById builds the matching body that
        // carries the code.
        return string.Format("https://www.netpad.net.cn/openAPI/api/v2/resources/{0}", id);
    }






    /// <summary>
    /// 删除网络画笔收藏文件
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static Dictionary<string, object> DeleteNetPadById(string id)
    {
        // No "url" entry: this body goes with the address from GetDeleteNetPadURL. The id here is
        // a string while that method takes an int, so the caller has to keep both the same value.
        return new Dictionary<string, object>
        {
            { "id", id},
            { "code", GlobalConfig.NetPadCode}
        };
    }

    /// <summary>
    /// 获取网络画笔保存地址：id为0时新建，否则修改该作品
    /// </summary>
    /// <returns></returns>
    public static string GetSaveNetPadURL(int id)
    {
        // An id of 0 gives the collection address, which creates a new work; any other id gives
        // that resource's address, which updates it.
        return id == 0 ? "https://www.netpad.net.cn/openAPI/api/v2/resources" : string.Format("https://www.netpad.net.cn/openAPI/api/v2/resources/{0}", id);
    }

    /// <summary>
    /// 保存网络画笔作品
    /// </summary>
    /// <param name="style"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SaveNetPad(NetPadExtStyle style)
    {
        // Body for the address from GetSaveNetPadURL. Three fields are copied from the style and
        // the current NetPadCode is added.
        return new Dictionary<string, object>
        {
            { "heading", style.heading},
            { "summary", style.summary},
            { "jurisdiction", style.jurisdiction},
            { "code", GlobalConfig.NetPadCode}
        };
    }


    /// <summary>
    /// Builds a file URI to a local page under the application's startup folder, not a server
    /// address.
    /// </summary>
    public static string GetLocalNetPadURL(string fileID, bool isEdit = false)
    {
        // The page receives the edit flag as 1 or 0, not as true or false.
        var editInt = isEdit ? 1 : 0;
        var rootPath = "file://" + System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, "Resource\\web\\netpad\\NetPad.html");
        // Adds the current NetPadCode, the edit flag and fileID as query parameters; fileID is
        // inserted as given.
        rootPath = string.Format("{0}?code={1}&edit={2}&fileID={3}", rootPath, GlobalConfig.NetPadCode, editInt, fileID);
        return rootPath;
    }



    /// <summary>
    /// 上传文件
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetUploadData()
    {
        // The only request on the FileUpload base, which is the same in all three environments.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.FileUpload)+"file/uploadfile"},
        };
    }






    /// <summary>
    /// 获取课件首界面的分类列表
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetCoursewareCatalogList()
    {
        // Takes no parameters; returns the top-level courseware catalog list.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/courseware/getcoursewarecataloglist"},
        };
    }





    /// <summary>
    /// 获取课件二级分类列表
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetCoursewareCatalogChildrenList(int catalogId)
    {
        // The catalog id picks the parent whose children are listed.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/courseware/getcoursewarecatalogchildrenlist"},
            { "catalog_id",  catalogId }
        };
    }






    /// <summary>
    /// 获取课件列表
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetCoursewareDataList(int catalogId)
    {
        // Same catalog_id parameter as the child-list call, on a different route.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/courseware/getcoursewaredatalist"},
            { "catalog_id",  catalogId }
        };
    }






    /// <summary>
    /// 返回某个小组的课件列表
    /// </summary>
    /// <param name="groupId"></param>
    /// <returns></returns>
    public static Dictionary<string, object> UserCoursewareListByGroupId(int groupId)
    {
        // Reads user_id from UserInfo.User, so a user must be loaded.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/getcoursewarefolderlist"},
            { "group_id", groupId},
            { "user_id", UserInfo.User.user_id}
        };
    }

    /// <summary>
    /// 返回课件资源
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public static Dictionary<string, object> UserCoursewareResourceById(string sid)
    {
        // need_resource is always true, so the reply includes the resource entries.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/getcoursewareinfo"},
            { "sid", sid},
            { "need_resource", true}
        };
    }







    /// <summary>
    /// 提交课件是否有更改
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewaresChange(List<PresentationDbModel> models, bool ifSubmitResource = true)
    {
        // Each model becomes one entry in course_ware_list, in order.
        List<Object> courseWareList = new List<Object>();
        foreach (var model in models)
        {
            // The list stays null when ifSubmitResource is false, so the entry's "resource" key is
            // sent as null, not as an empty list.
            List<Object> resourceList = null;
            // model.resource is only read inside this branch, so when resources are skipped it is
            // not enumerated at all.
            if (ifSubmitResource)
            {
                resourceList = new List<Object>();
                foreach (var resource in model.resource)
                {
                    // A null or empty resource type is sent as an empty string; the other fields
                    // are copied as they are.
                    resourceList.Add(new Dictionary<string, object>
                    {
                        { "name", resource.name },
                        { "url", resource.url },
                        { "update_time", resource.update_time},
                        { "type", string.IsNullOrEmpty(resource.type) ? "" : resource.type },
                        { "size", resource.size}
                    });
                }
            }
            // Sends the full courseware record. The move, rename and recycle methods below use the
            // same route with only some of these fields.
            courseWareList.Add(new Dictionary<string, object>
            {
                { "sid", model.sid },
                { "group_id", model.group_id },
                { "name", model.name},
                { "version", model.version},
                { "app_version", model.app_version},
                { "resource_md5", model.resource_md5},
                { "update_time", model.update_time},
                { "size", model.size},
                { "user_id", model.user_id },
                { "author", model.author },
                { "is_recycle", model.is_recycle },
                { "resource", resourceList }
            });
        }
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/updatecoursewareinfo"},
            { "course_ware_list", courseWareList }
        };
    }






    /// <summary>
    /// 提交课件小组有更改
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewareGroupsChange(List<PresentationGroupDbModel> groups)
    {
        // Every folder is sent with all its editable fields; the move, rename and recycle methods
        // use the same route with fewer fields.
        List<Object> folderList = new List<Object>();
        foreach (var group in groups)
        {
            folderList.Add(new Dictionary<string, object>
            {
                { "id", group.id },
                { "parent_id", group.parent_id },
                { "group_name", group.group_name },
                { "update_time", group.update_time},
                { "user_id", group.user_id },
                { "is_recycle", group.is_recycle },
            });
        }
        // The same route takes full updates and the partial ones built below.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/updatecoursewarefolderinfo"},
            { "folder_list", folderList }
        };
    }







    /// <summary>
    /// 增加课件请求
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewareAdd(PresentationDbModel model)
    {
        // Unlike SubmitUserCoursewaresChange, resources are always included here.
        List<Object> resourceList = new List<Object>();
        // ResetResourceInfo runs on the model before anything is read from it, so the resource
        // list and the fields below reflect whatever state it leaves. The call changes the
        // caller's model.
        model.ResetResourceInfo();
        foreach (var resource in model.resource)
        {
            resourceList.Add(new Dictionary<string, object>
            {
                { "name", resource.name },
                { "url", resource.url },
                { "update_time", resource.update_time},
                { "size", resource.size},
                { "type", string.IsNullOrEmpty(resource.type) ? "" : resource.type }
            });
        }
        // The courseware fields sit at the top level of the body, not inside a course_ware_list,
        // because only one record is added per call.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/addcoursewareinfo"},
            { "sid", model.sid },
            { "group_id", model.group_id },
            { "name", model.name},
            { "version", model.version},
            { "app_version", model.app_version},
            { "resource_md5", model.resource_md5},
            { "update_time", model.update_time},
            { "size", model.size},
            { "user_id", model.user_id },
            { "author", model.author },
            { "is_recycle", model.is_recycle },
            { "resource", resourceList }
        };
    }








    /// <summary>
    /// 增加课件小组请求
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewareGroupAdd(PresentationGroupDbModel group)
    {
        // Folder fields sit at the top level, since one folder is added per call.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/addcoursewarefolderinfo"},
            { "id", group.id },
            { "parent_id", group.parent_id },
            { "group_name", group.group_name },
            { "update_time", group.update_time},
            { "user_id", group.user_id },
            { "is_recycle", group.is_recycle },
        };
    }






    /// <summary>
    /// 课件移动的方法
    /// </summary>
    /// <param name="models"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewaresMove(List<PresentationDbModel> models)
    {
        // Sends only sid, group_id, update_time and user_id, so a move changes the parent group
        // without resending name or resources.
        List<Object> courseWareList = new List<Object>();
        foreach (var model in models)
        {
            courseWareList.Add(new Dictionary<string, object>
            {
                { "sid", model.sid },
                { "group_id", model.group_id },
                { "update_time", model.update_time},
                { "user_id", model.user_id },
            });
        }
        // Reuses the general update route; the server sees which fields are present.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+ "ketangbao/synchronizationcourseware/updatecoursewareinfo"},
            { "course_ware_list", courseWareList }
        };
    }





    /// <summary>
    /// 小组移动的提交请求
    /// </summary>
    /// <param name="groups"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewareGroupsMove(List<PresentationGroupDbModel> groups)
    {
        // A folder move sends parent_id but no name.
        List<Object> folderList = new List<Object>();
        foreach (var group in groups)
        {
            folderList.Add(new Dictionary<string, object>
            {
                { "id", group.id },
                { "parent_id", group.parent_id },
                { "update_time", group.update_time},
                { "user_id", group.user_id },
            });
        }
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+ "ketangbao/synchronizationcourseware/updatecoursewarefolderinfo"},
            { "folder_list", folderList }
        };
    }






    /// <summary>
    /// 提交课件名字更改
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewaresNameChange(PresentationDbModel model)
    {
        // Only one record is sent, wrapped in a one-element list to fit the batch update route.
        List<Object> courseWareList = new List<Object>();
        courseWareList.Add(new Dictionary<string, object>
        {
            { "sid", model.sid },
            { "name", model.name},
            { "update_time", model.update_time},
            { "user_id", model.user_id },
        });
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/updatecoursewareinfo"},
            { "course_ware_list", courseWareList }
        };
    }





    /// <summary>
    /// 提交课件小组个名字
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewareGroupsNameChange(PresentationGroupDbModel group)
    {
        // Like the courseware rename, one folder is wrapped in a one-element list.
        List<Object> folderList = new List<Object>();
        folderList.Add(new Dictionary<string, object>
        {
            { "id", group.id },
            { "group_name", group.group_name },
            { "update_time", group.update_time},
            { "user_id", group.user_id },
        });
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/updatecoursewarefolderinfo"},
            { "folder_list", folderList }
        };
    }





    /// <summary>
    /// 提交课件删除到回收站
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewaresRecycle(List<PresentationDbModel> models)
    {
        // Sends is_recycle with group_id so the server records the flag with the courseware's
        // current group.
        List<Object> courseWareList = new List<Object>();
        foreach (var model in models)
        {
            courseWareList.Add(new Dictionary<string, object>
            {
                { "sid", model.sid },
                { "is_recycle", model.is_recycle },
                { "update_time", model.update_time},
                { "group_id", model.group_id },
                { "user_id", model.user_id },
            });
        }
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/updatecoursewareinfo"},
            { "course_ware_list", courseWareList }
        };
    }




    /// <summary>
    /// 提交课件小组删除到回收站
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitUserCoursewareGroupsRecycle(List<PresentationGroupDbModel> groups)
    {
        // Sends only the recycle flag plus id, time and owner for each folder.
        List<Object> folderList = new List<Object>();
        foreach (var group in groups)
        {
            folderList.Add(new Dictionary<string, object>
            {
                { "id", group.id },
                { "is_recycle", group.is_recycle },
                { "update_time", group.update_time},
                { "user_id", group.user_id },
            });
        }
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education)+"ketangbao/synchronizationcourseware/updatecoursewarefolderinfo"},
            { "folder_list", folderList }
        };
    }





    /// <summary>
    /// 获取登录二维码
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetCodeImage()
    {
        // Uses the Oauth base and sends the same client id and scope as LoginRequest.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Oauth)+ "qrcode/getlogincode"},
            { "client_id",  GlobalConfig.CLIENT_ID},
            { "scope", GlobalConfig.SCOPE_NAME}
        };
    }







    /// <summary>
    /// 查询是否被扫码
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> CheckIfScan(string valid_uuid)
    {
        // valid_uuid is a value from the GetCodeImage reply; this request is meant to be sent
        // again until the code has been scanned.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Oauth)+ "qrcode/getlogininfobycode"},
            { "valid_uuid",  valid_uuid}
        };
    }




    /// <summary>
    /// 获取socket地址
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetSocketAddress()
    {
        // Takes no parameters; returns the socket server config endpoint.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "ketangbao/socket/getsocketserverconfiginfo"}
        };
    }




    /// <summary>
    /// 获取教材列表，用于概览
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetBooksGroupByType()
    {
        // Takes no parameters; the books come back grouped by type.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "resource/book/getbooksgroupbytype"}
        };
    }




    /// <summary>
    /// 获取已经选择的教材
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> GetTeacherSelectedBooks()
    {
        // Takes no parameters; the teacher is identified by the session, not by a field here.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "ketangbao/book/getteacherselectedbooks"}
        };
    }




    /// <summary>
    /// 选择教材
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitTeacherBookMapping(int book_id, bool ifSelect = true)
    {

        // operation_type is 1 to select the book and 2 to remove it; leaving ifSelect out selects.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "ketangbao/book/submitteacherbookmapping"},
            { "book_id", book_id},
            { "operation_type", ifSelect ? 1 : 2}
        };
    }



    /// <summary>
    /// 获取选中书本的页码
    /// </summary>
    /// <param name="book_id"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetBookPages(int book_id)
    {
        // Asks for the pages of the given book.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "resource/book/getbookquestionpages"},
            {"book_id",book_id }
        };
    }



    /// <summary>
    /// 获取某一页的资源
    /// </summary>
    /// <param name="page_id"></param>
    /// <returns></returns>
    public static Dictionary<string, object> GetBookPageImgQuestions(int page_id)
    {
        // Keyed by a page id, presumably one taken from the GetBookPages result.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "resource/book/getbookpageimgquestions"},
            {"page_id",page_id }
        };
    }



    /// <summary>
    /// 添加信息统计
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static Dictionary<string, object> SubmitCollectSession(List<InfoCollect> list)
    {
        // The InfoCollect list is placed in the body as it is, without being turned into
        // dictionaries like the other batch requests.
        return new Dictionary<string, object>
        {
            { "url",  GetHttpPre(HttpUrlTypes.Education) + "ketangbao/statistics/collect"},
            {"session_list",list }
        };
    }
}
