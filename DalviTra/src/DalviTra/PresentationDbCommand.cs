using DalviTra.Database;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 本地课件库：课件(presentation 表)和课件组(presentation_group 表)的读写。
    /// 列表查询只取当前账户的数据；查不到单个课件或课件组时返回空对象（sid 为空、id 为 0）
    /// </summary>
    public class PresentationDbCommand
    {
        static readonly string[] PRESENTATION_COLUMNS = { "sid", "name", "size", "update_time", "unzip_path", "zip_path", "user_id", "author",
            "group_id", "version", "app_version", "is_synchro", "is_recycle", "resource_md5", "resource" };
        static readonly string[] GROUP_COLUMNS = { "id", "parent_id", "group_name", "update_time", "user_id", "is_recycle" };

        static int CurrentUserId
        {
            get { return UserInfo.User == null ? 0 : UserInfo.User.user_id; }
        }

        #region 查询
        /// <summary>
        /// 按课件Id查询
        /// </summary>
        /// <param name="dbIn">回收状态（DbInEnum）</param>
        /// <param name="ifAbstract">只取摘要，不读资源列表</param>
        public static PresentationDbModel QueryPresentationById(string sid, int dbIn = (int)DbInEnum.All, bool ifAbstract = false)
        {
            return QueryPresentations("sid = @sid AND (@in < 0 OR is_recycle = @in)", ifAbstract, "@sid", sid, "@in", dbIn).FirstOrDefault() ?? new PresentationDbModel();
        }

        /// <summary>
        /// 课件组中的课件
        /// </summary>
        /// <param name="dbIn">回收状态（DbInEnum）</param>
        /// <param name="dbOut">取出的内容（DbOutEnum）</param>
        public static List<PresentationDbModel> QueryPresentationByGroupId(int groupId, int dbIn = (int)DbInEnum.NoRecycle, int dbOut = (int)DbOutEnum.All)
        {
            return QueryPresentations("group_id = @group AND user_id = @user AND (@in < 0 OR is_recycle = @in)", dbOut == (int)DbOutEnum.PresentationAbstract,
                "@group", groupId, "@user", CurrentUserId, "@in", dbIn);
        }

        /// <summary>
        /// 按名称搜索不在回收站的课件
        /// </summary>
        public static List<PresentationDbModel> QueryPresentationByName(string name)
        {
            return QueryPresentations("user_id = @user AND is_recycle = 0 AND instr(lower(name), lower(@name)) > 0", false, "@user", CurrentUserId, "@name", name);
        }

        /// <summary>
        /// 回收站中的课件
        /// </summary>
        public static List<PresentationDbModel> QueryRecyclePresentations()
        {
            return QueryPresentations("user_id = @user AND is_recycle = 1", false, "@user", CurrentUserId);
        }

        /// <summary>
        /// 按课件组Id查询
        /// </summary>
        /// <param name="dbIn">回收状态（DbInEnum）</param>
        /// <param name="ifAbstract">与课件查询相同的参数；课件组没有资源列表，不影响结果</param>
        public static PresentationGroupDbModel QueryPresentationGroupById(int id, int dbIn = (int)DbInEnum.All, bool ifAbstract = false)
        {
            return QueryGroups("id = @id AND (@in < 0 OR is_recycle = @in)", "@id", id, "@in", dbIn).FirstOrDefault() ?? new PresentationGroupDbModel();
        }

        /// <summary>
        /// 课件组中的下级课件组
        /// </summary>
        /// <param name="dbIn">回收状态（DbInEnum）</param>
        /// <param name="dbOut">与课件查询相同的参数；课件组只有摘要</param>
        public static List<PresentationGroupDbModel> QueryPresentationGroupByParentId(int parentId, int dbIn = (int)DbInEnum.NoRecycle, int dbOut = (int)DbOutEnum.All)
        {
            return QueryGroups("parent_id = @parent AND user_id = @user AND (@in < 0 OR is_recycle = @in)", "@parent", parentId, "@user", CurrentUserId, "@in", dbIn);
        }

        static List<PresentationDbModel> QueryPresentations(string where, bool ifAbstract, params object[] parameters)
        {
            return DbHelper.Run(connection =>
            {
                List<PresentationDbModel> list = new List<PresentationDbModel>();
                using (SqliteDataReader reader = DbHelper.Command(connection, "SELECT * FROM presentation WHERE " + where, parameters).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PresentationDbModel model = new PresentationDbModel()
                        {
                            sid = reader["sid"] as string,
                            name = reader["name"] as string,
                            size = Convert.ToInt32(reader["size"]),
                            update_time = Convert.ToInt32(reader["update_time"]),
                            unzip_path = reader["unzip_path"] as string,
                            zip_path = reader["zip_path"] as string,
                            user_id = Convert.ToInt32(reader["user_id"]),
                            author = reader["author"] as string,
                            group_id = Convert.ToInt32(reader["group_id"]),
                            version = Convert.ToInt32(reader["version"]),
                            app_version = Convert.ToInt32(reader["app_version"]),
                            is_synchro = Convert.ToInt32(reader["is_synchro"]),
                            is_recycle = Convert.ToInt32(reader["is_recycle"]),
                            resource_md5 = reader["resource_md5"] as string ?? string.Empty
                        };
                        string resource = reader["resource"] as string;
                        if (!ifAbstract && !string.IsNullOrEmpty(resource))
                        {
                            model.resource = JsonConvert.DeserializeObject<List<PresentationResource>>(resource) ?? model.resource;
                        }
                        list.Add(model);
                    }
                }
                return list;
            }, new List<PresentationDbModel>());
        }

        static List<PresentationGroupDbModel> QueryGroups(string where, params object[] parameters)
        {
            return DbHelper.Run(connection =>
            {
                List<PresentationGroupDbModel> list = new List<PresentationGroupDbModel>();
                using (SqliteDataReader reader = DbHelper.Command(connection, "SELECT * FROM presentation_group WHERE " + where, parameters).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(new PresentationGroupDbModel()
                        {
                            id = Convert.ToInt32(reader["id"]),
                            parent_id = Convert.ToInt32(reader["parent_id"]),
                            group_name = reader["group_name"] as string,
                            update_time = Convert.ToInt32(reader["update_time"]),
                            user_id = Convert.ToInt32(reader["user_id"]),
                            is_recycle = Convert.ToInt32(reader["is_recycle"])
                        });
                    }
                }
                return list;
            }, new List<PresentationGroupDbModel>());
        }
        #endregion

        #region 写入
        /// <summary>
        /// 添加课件
        /// </summary>
        /// <param name="ifNotify">通知界面刷新名称、时间和同步状态</param>
        /// <param name="ifUpdateTime">把更新时间设为现在</param>
        public static bool AddPresentationToDb(PresentationDbModel model, bool ifNotify = false, bool ifUpdateTime = false)
        {
            if (ifUpdateTime)
            {
                model.update_time = Now();
            }
            return Write(model, ifNotify, "INSERT INTO presentation (" + string.Join(", ", PRESENTATION_COLUMNS) + ") VALUES (" +
                string.Join(", ", PRESENTATION_COLUMNS.Select(p => "@" + p)) + ")", PresentationValues(model));
        }

        /// <summary>
        /// 更新课件
        /// </summary>
        /// <param name="ifNotify">通知界面刷新名称、时间和同步状态</param>
        /// <param name="ifUpdateTime">把更新时间设为现在</param>
        public static bool UpdatePresentaionToDb(PresentationDbModel model, bool ifNotify = false, bool ifUpdateTime = false)
        {
            if (ifUpdateTime)
            {
                model.update_time = Now();
            }
            return Write(model, ifNotify, "UPDATE presentation SET " + string.Join(", ", PRESENTATION_COLUMNS.Select(p => p + " = @" + p)) +
                " WHERE sid = @sid", PresentationValues(model));
        }

        /// <summary>
        /// 添加课件组
        /// </summary>
        /// <param name="ifNotify">通知界面刷新名称和时间</param>
        /// <param name="ifUpdateTime">把更新时间设为现在</param>
        public static bool AddPresentationGroupToDb(PresentationGroupDbModel group, bool ifNotify = false, bool ifUpdateTime = false)
        {
            if (ifUpdateTime)
            {
                group.update_time = Now();
            }
            return Write(group, ifNotify, "INSERT INTO presentation_group (" + string.Join(", ", GROUP_COLUMNS) + ") VALUES (" +
                string.Join(", ", GROUP_COLUMNS.Select(p => "@" + p)) + ")", GroupValues(group));
        }

        /// <summary>
        /// 更新课件组
        /// </summary>
        /// <param name="ifNotify">通知界面刷新名称和时间</param>
        /// <param name="ifUpdateTime">把更新时间设为现在</param>
        public static bool UpdatePresentaionGroupToDb(PresentationGroupDbModel group, bool ifNotify = false, bool ifUpdateTime = false)
        {
            if (ifUpdateTime)
            {
                group.update_time = Now();
            }
            return Write(group, ifNotify, "UPDATE presentation_group SET " + string.Join(", ", GROUP_COLUMNS.Select(p => p + " = @" + p)) +
                " WHERE id = @id", GroupValues(group));
        }

        /// <summary>
        /// 从本地课件库删除课件（课件目录不删）
        /// </summary>
        public static void DeletePresentaionFromDb(PresentationDbModel model)
        {
            Execute("DELETE FROM presentation WHERE sid = @sid", "@sid", model.sid);
        }

        /// <summary>
        /// 把课件移入回收站
        /// </summary>
        public static void RecyclePresentation(PresentationDbModel model)
        {
            model.is_recycle = (int)RecycleEnum.Yes;
            Execute("UPDATE presentation SET is_recycle = 1 WHERE sid = @sid", "@sid", model.sid);
        }

        /// <summary>
        /// 把课件组移入回收站
        /// </summary>
        public static void RecyclePresentationGroup(PresentationGroupDbModel group)
        {
            group.is_recycle = (int)RecycleEnum.Yes;
            Execute("UPDATE presentation_group SET is_recycle = 1 WHERE id = @id", "@id", group.id);
        }

        /// <summary>
        /// 还原回收站中的全部课件
        /// </summary>
        public static void UnRecycleAllPresentation()
        {
            Execute("UPDATE presentation SET is_recycle = 0 WHERE is_recycle = 1 AND user_id = @user", "@user", CurrentUserId);
        }

        /// <summary>
        /// 从本地课件库删除回收站中的全部课件
        /// </summary>
        public static void DeleteAllPresentationFromRecycle()
        {
            Execute("DELETE FROM presentation WHERE is_recycle = 1 AND user_id = @user", "@user", CurrentUserId);
        }

        static object[] PresentationValues(PresentationDbModel model)
        {
            return new object[] { "@sid", model.sid, "@name", model.name, "@size", model.size, "@update_time", model.update_time,
                "@unzip_path", model.unzip_path, "@zip_path", model.zip_path, "@user_id", model.user_id, "@author", model.author,
                "@group_id", model.group_id, "@version", model.version, "@app_version", model.app_version, "@is_synchro", model.is_synchro,
                "@is_recycle", model.is_recycle, "@resource_md5", model.resource_md5, "@resource", JsonConvert.SerializeObject(model.resource) };
        }

        static object[] GroupValues(PresentationGroupDbModel group)
        {
            return new object[] { "@id", group.id, "@parent_id", group.parent_id, "@group_name", group.group_name,
                "@update_time", group.update_time, "@user_id", group.user_id, "@is_recycle", group.is_recycle };
        }

        static int Now()
        {
            return Convert.ToInt32(TimeHelper.GetTimeStamp(true));
        }

        static bool Write(PresentitionItemBaseModel item, bool ifNotify, string sql, object[] parameters)
        {
            bool success = Execute(sql, parameters) > 0;
            if (ifNotify)
            {
                item.RaisePropertyChanged("NameText");
                item.RaisePropertyChanged("TimeText");
                item.RaisePropertyChanged("IsNeedSync");
            }
            return success;
        }

        static int Execute(string sql, params object[] parameters)
        {
            return DbHelper.Run(connection => DbHelper.Command(connection, sql, parameters).ExecuteNonQuery(), 0);
        }
        #endregion
    }
}
