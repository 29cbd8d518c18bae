/*
 * Checks sign-in and user management against a fresh database copy per test. It covers password
 * checks and how stored passwords change, the shipped settings, audit log entries for sign-in and
 * sign-out, and adding, changing and disabling application users. Stored passwords are read
 * directly with getValue, so the tests can see when the stored text changes.
 */
using System.Data;
using System.Linq;
using ValneFen.DAL.Data;
using Xunit;

namespace ValneFen.Tests
{
    public class SignInTests
    {
        //job 1: Login signs in with the right password only, reads the settings and logs LogIn
        [Fact]
        public void SignInNeedsTheRightPasswordAndLogsIn()
        {
            DBSQL db = Shop.Open();
            string pwdSql = "select UserPwd from Mst_AppUsers where UserName = 'ADMIN'";
            string shipped = db.getValue(pwdSql, "test");

            // A wrong password returns no rows and leaves the stored password text exactly as
            // shipped.
            Assert.Equal(0, db.AuthenticateUser("admin", "wrong").Rows.Count);
            Assert.Equal(shipped, db.getValue(pwdSql, "test"));
            DataTable user = db.AuthenticateUser("admin", "Admin@123");
            Assert.Equal("ADMIN", user.Rows[0]["UserRole"]);
            //the password that the database held encrypted is now held as its hash, and still signs in
            Assert.NotEqual(shipped, db.getValue(pwdSql, "test"));
            // The rewritten stored value must still accept the same password on a second sign-in.
            Assert.Single(db.AuthenticateUser("admin", "Admin@123").Rows);

            DataTable settings = db.getAppUserSettings();
            // Among the settings rows, the invoice paper type must hold the same value that
            // getInvoicePaperType returns in the sales tests.
            Assert.Contains(settings.Rows.Cast<DataRow>(), r => r["SettName"].ToString() == "INVPAPERTYPE" && r["CurrVal"].ToString() == "A4PLAINPAPER");

            db.LogAuditTrail("LogIn", "User ADMIN logged In successfully.", "ADMIN");
            Assert.Contains(db.getAuditTrailByUser("ADMIN", 1).Rows.Cast<DataRow>(), r => r["TransType"].ToString() == "LogIn");
        }

        [Fact]
        public void BuiltInSuperAdminSignsInAndADisabledUserDoesNot()
        {
            DBSQL db = Shop.Open();
            // A built-in user with the SUPERADMIN role can sign in on a fresh copy.
            Assert.Equal("SUPERADMIN", db.AuthenticateUser("CAMEDICA", "Camedica@123").Rows[0]["UserRole"]);

            Assert.True(db.addUserToApp("clerk", "Clerk#1", "APPUSER"));
            Assert.Single(db.AuthenticateUser("clerk", "Clerk#1").Rows);
            // The user is disabled by its upper-case name after being added in lower case, so
            // names match regardless of case.
            Assert.True(db.DisabelAppUser("CLERK"));
            Assert.Equal(0, db.AuthenticateUser("clerk", "Clerk#1").Rows.Count);
        }

        //job 3: MainWindow logs LogOut, then a new sign-in works
        [Fact]
        public void LogOutIsLoggedAndTheUserCanSignInAgain()
        {
            DBSQL db = Shop.Open();
            Assert.Single(db.AuthenticateUser("ADMIN", "Admin@123").Rows);
            db.LogAuditTrail("LogOut", "User ADMIN logged Out successfully.", "ADMIN");

            Assert.Contains(db.getAuditTrailByUser("ADMIN", 1).Rows.Cast<DataRow>(), r => r["TransType"].ToString() == "LogOut");
            Assert.Single(db.AuthenticateUser("ADMIN", "Admin@123").Rows);
        }

        //job 26: AppUsers adds a user, changes role and password, and disables it; the built-in users stay hidden
        [Fact]
        public void AppUsersAreAddedChangedAndDisabled()
        {
            DBSQL db = Shop.Open();
            DataTable roles = db.getAppRoles();
            // Only these three roles are offered, in this order, and the user list starts empty
            // even though built-in users exist.
            Assert.Equal(new[] { "ADMIN", "POWERUSER", "APPUSER" }, roles.Rows.Cast<DataRow>().Select(r => r["Rolename"].ToString()));
            Assert.Equal(0, db.getAppUsers().Rows.Count);

            Assert.True(db.addUserToApp("asha", "Start#1", "APPUSER"));
            // Adding the same name in another case is refused.
            Assert.False(db.addUserToApp("ASHA", "Other#2", "ADMIN"));
            //the same password is stored as another text for another user
            Assert.True(db.addUserToApp("ravi", "Start#1", "APPUSER"));
            // Two users with the same password get different stored text, so the stored value
            // depends on more than the password alone.
            Assert.NotEqual(db.getValue("select UserPwd from Mst_AppUsers where UserName = 'ASHA'", "test"),
                db.getValue("select UserPwd from Mst_AppUsers where UserName = 'RAVI'", "test"));
            Assert.True(db.DisabelAppUser("ravi"));
            Assert.True(db.UpdateAppUserRole("asha", "POWERUSER"));
            Assert.True(db.UpdateAppUserPassword("asha", "Changed#2"));

            DataTable users = db.getAppUsers();
            // The disabled user is left out of the list, so the remaining user is the first row.
            Assert.Equal("ASHA", users.Rows[0]["Username"]);
            Assert.Equal("POWERUSER", users.Rows[0]["ShortRole"]);
            // After the change, the old password no longer signs in and the new one does.
            Assert.Equal(0, db.AuthenticateUser("asha", "Start#1").Rows.Count);
            Assert.Equal("POWERUSER", db.AuthenticateUser("asha", "Changed#2").Rows[0]["UserRole"]);

            Assert.True(db.DisabelAppUser("asha"));
            // Once the last added user is disabled, the list is empty again.
            Assert.Equal(0, db.getAppUsers().Rows.Count);
        }
    }
}
