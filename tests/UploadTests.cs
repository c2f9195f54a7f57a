/*
 * Runs the two upload paths against a local HttpListener that records every posted form and
 * answers each one with a JSON code. The static Upload helper builds a temporary result folder
 * whose word.xml lists two question URLs. It then picks a free loopback port, writes an
 * appSettings file pointing the four endpoint keys at that port, and runs Domain.Upload inside a
 * new AppDomain that uses that file. Afterwards it unloads the domain, stops the listener, records
 * whether q1/q.xml reached the upload folder, and deletes everything. The facts then check the
 * returned string, the order and paths of the posts, and each MD5 key rebuilt from the posted
 * fields and salt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using WpfWord;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 上传（有课、素材库）：对127.0.0.1上的HttpListener上传一份切题结果
    /// </summary>
    public class UploadTests
    {
        //在新的应用程序域中上传：该域的配置文件就是LoginInfo读取的appSettings，指向本测试的端口与临时上传文件夹
        public class Domain : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the child domain, so the static LoginInfo values set here live only
            /// there. Both questionUrl nodes from word.xml go to whichever uploader sck selects.
            /// </summary>
            public string Upload(bool sck, string folder)
            {
                LoginInfo.GUID = "g1";
                LoginInfo.wordFileName = "试卷";
                LoginInfo.userId = "u7";
                LoginInfo.unitId = "s3";
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(folder, "word.xml"));
                XmlNodeList xn = doc.SelectNodes("//questionUrl");
                if (sck)
                    return new UploadSuCaiKu("7", "2").UploadFilesSCK(xn, "7", "2", folder, "n9", "u7", "g1", "f5");
                return new UploadYouKe().UploadFilesKCB(xn, new tagList_obj { nodeCode = "0102", tagId = "t1" }, new courseList_obj { uuid = "c1" }, folder);
            }
        }

        //replyCode：服务器对每个请求返回的code（storeCode不为null时，逐题入库请求返回storeCode）；posts：收到的表单，"path"为请求路径；copied：结果文件夹已复制到上传文件夹
        static string Upload(bool sck, string replyCode, List<Dictionary<string, string>> posts, out bool copied, string storeCode = null)
        {
            // A GUID-named root per call keeps repeated runs apart. Everything under it is removed
            // in the finally block.
            string tmp = Path.Combine(Path.GetTempPath(), "up" + Guid.NewGuid().ToString("N"));
            string folder = Path.Combine(tmp, "WordTst", "g1");
            // Only q1 gets a file on disk, yet word.xml lists g1/q1 and g1/q2. The facts still
            // expect one store post for each listed URL.
            Directory.CreateDirectory(Path.Combine(folder, "q1"));
            File.WriteAllText(Path.Combine(folder, "q1", "q.xml"), "<q/>");
            File.WriteAllText(Path.Combine(folder, "word.xml"), "<worddoc><questionUrl>g1/q1</questionUrl><questionUrl>g1/q2</questionUrl></worddoc>");

            // Binding to port 0 lets the OS assign a free port. The port is read and released so
            // that HttpListener can claim the same URL.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            string config = Path.Combine(tmp, "upload.config");
            StringBuilder keys = new StringBuilder("<configuration><appSettings><add key='uploadFolder' value='" + Path.Combine(tmp, "upload") + "'/>");
            // Each key's value is the base URL plus the key name, so the request path (for example
            // /xmlAccess) tells the listener, and the facts, which endpoint was called.
            foreach (string k in new[] { "xmlAccess", "xmlAccessForMaterial", "xmlAccessForExerciseAndMaterial", "xmlAccessForExerciseAndMaterialForYK" })
                keys.Append("<add key='" + k + "' value='" + url + k + "'/>");
            File.WriteAllText(config, keys + "</appSettings></configuration>");

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            Task.Run(() =>
            {
                try
                {
                    // Serves requests until listener.Stop makes GetContext throw. The empty catch
                    // then ends the task.
                    while (true)
                    {
                        HttpListenerContext c = listener.GetContext();
                        Dictionary<string, string> form = new Dictionary<string, string> { { "path", c.Request.Url.AbsolutePath } };
                        // Each pair's name is the text before its first '=' and the value is the
                        // decoded remainder, so a value containing '=' stays whole. A repeated
                        // name keeps its last value.
                        foreach (string kv in new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd().Split('&'))
                            form[kv.Split('=')[0]] = WebUtility.UrlDecode(kv.Substring(kv.IndexOf('=') + 1));
                        posts.Add(form);
                        bool store = form["path"] == "/xmlAccess" || form["path"] == "/xmlAccessForMaterial";
                        // Only the store paths get storeCode when it is given; every other request
                        // gets replyCode. For example, with replyCode "200" and storeCode "500",
                        // the exercise post is answered 200 and the first question 500.
                        byte[] reply = Encoding.UTF8.GetBytes("{\"code\":\"" + (store && storeCode != null ? storeCode : replyCode) + "\",\"msg\":\"\"}");
                        c.Response.OutputStream.Write(reply, 0, reply.Length);
                        c.Response.Close();
                    }
                }
                catch
                {
                }
            });
            // The child domain reads its configuration from the generated file. ApplicationBase
            // reuses the test directory so the test assembly can load there.
            AppDomain d = AppDomain.CreateDomain("upload", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // Domain is a MarshalByRefObject, so this call runs through a proxy in the child
                // domain and only the string result comes back.
                return ((Domain)d.CreateInstanceAndUnwrap(typeof(Domain).Assembly.FullName, typeof(Domain).FullName)).Upload(sck, folder);
            }
            finally
            {
                AppDomain.Unload(d);
                listener.Stop();
                // Because copied is set in finally, it is assigned even when the upload throws,
                // and it is checked before the temp tree is deleted.
                copied = File.Exists(Path.Combine(tmp, "upload", "g1", "q1", "q.xml"));
                Directory.Delete(tmp, true);
            }
        }

        static string Md5(string s)
        {
            // Lowercase hex without dashes, so it can be compared directly with the posted key.
            return BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(s))).Replace("-", "").ToLower();
        }

        [Fact]
        public void UploadFilesKCB_CopiesResultAndPostsExerciseThenEachQuestion()
        {
            List<Dictionary<string, string>> posts = new List<Dictionary<string, string>>();
            bool copied;
            Assert.Equal("success", Upload(false, "200", posts, out copied));

            Assert.True(copied);
            Assert.Equal(3, posts.Count);
            Dictionary<string, string> p = posts[0];
            Assert.Equal("/xmlAccessForExerciseAndMaterialForYK", p["path"]);
            Assert.Equal("试卷", p["title"]);
            // The fields are hashed in a fixed order, followed by the salt the client posted and
            // the secret. A different order or salt gives a different key.
            Assert.Equal(Md5("c10102g1t1试卷1u7s3" + p["salt"] + "<security-secret>"), p["key"]);
            for (int i = 1; i < 3; i++)
            {
                p = posts[i];
                Assert.Equal("/xmlAccess", p["path"]);
                // Question posts follow the word.xml order, q1 then q2, each prefixed with the
                // course-side folder name.
                Assert.Equal("fennevex_question_cutting/g1/q" + i, p["questionXmlUrl"]);
                Assert.Equal(Md5("c10102g1" + p["questionXmlUrl"] + "t1u7" + p["salt"] + "<security-secret>"), p["key"]);
            }
        }

        [Fact]
        public void UploadFilesKCB_RefusedExerciseOrQuestionReturnsFaild()
        {
            List<Dictionary<string, string>> posts = new List<Dictionary<string, string>>();
            bool copied;
            // Once the exercise post is refused, no question posts follow.
            Assert.Equal("faild", Upload(false, "500", posts, out copied));
            Assert.Single(posts);

            //试卷被接受，第一题入库被拒：不再报成功
            posts.Clear();
            // The exercise post is accepted but the first question post is refused. The count of 2
            // shows the second question is never sent.
            Assert.Equal("faild", Upload(false, "200", posts, out copied, "500"));
            Assert.Equal(2, posts.Count);
        }

        [Fact]
        public void UploadFilesSCK_CopiesResultAndPostsMaterialThenEachQuestion()
        {
            List<Dictionary<string, string>> posts = new List<Dictionary<string, string>>();
            bool copied;
            // On this path "10000" is the accepted code, while "200" is accepted on the course
            // path.
            Assert.Equal("success", Upload(true, "10000", posts, out copied));

            Assert.True(copied);
            Assert.Equal(3, posts.Count);
            Dictionary<string, string> p = posts[0];
            Assert.Equal("/xmlAccessForExerciseAndMaterial", p["path"]);
            Assert.Equal("f5", p["folderId"]);
            // The key begins with folderId f5 and uses a different field order and secret from the
            // course path.
            Assert.Equal(Md5("f57n9g12试卷2s3u7" + p["salt"] + "<API_SIGN_SECRET>"), p["key"]);
            for (int i = 1; i < 3; i++)
            {
                p = posts[i];
                Assert.Equal("/xmlAccessForMaterial", p["path"]);
                Assert.Equal("msyk_question_cutting/g1/q" + i, p["questionXmlUrl"]);
                Assert.Equal(Md5("7n9g1" + p["questionXmlUrl"] + "2u7" + p["salt"] + "<API_SIGN_SECRET>"), p["key"]);
            }
        }

        [Fact]
        public void UploadFilesSCK_RefusedMaterialOrQuestionReturnsFailureText()
        {
            List<Dictionary<string, string>> posts = new List<Dictionary<string, string>>();
            bool copied;
            // The failure text names the stage that refused: the preparing call here, the storing
            // call below.
            Assert.Equal("准备接口：faild", Upload(true, "20000", posts, out copied));
            Assert.Single(posts);

            posts.Clear();
            Assert.Equal("入库接口：faild", Upload(true, "10000", posts, out copied, "20000"));
            Assert.Equal(2, posts.Count);
        }
    }
}
