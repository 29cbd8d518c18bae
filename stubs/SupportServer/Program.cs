// Stand-in for the maker's support server at the SuppUrl application setting, which cannot be had
// here: the update check, online registration and online help of ValneFen, on http://localhost:5080.

var app = WebApplication.CreateBuilder(args).Build();
string folder = AppContext.BaseDirectory;

// Help > Check for updates: every release in releases.txt newer than currentVer, as
// OK@version#date$version#date$..., or NO@ when none is newer.
app.MapGet("/api/tpc/checkUpdates", (string currentVer) =>
{
    Version current = Version.Parse(currentVer);
    string newer = "";
    foreach (string line in File.ReadAllLines(Path.Combine(folder, "releases.txt")))
    {
        if (Version.Parse(line.Split('#')[0]) > current)
        {
            newer = newer + line.Trim() + "$";
        }
    }
    return newer.Length > 0 ? "OK@" + newer : "NO@";
});

// Registration is the maker's licensing: the stand-in always refuses it.
app.MapPost("/api/tpc/RegisterBusiness", () => Results.StatusCode(403));

// Help > User Help, online help and support: the program's own help page.
app.MapGet("/Home/medichelp", () => Results.File(Path.Combine(folder, "Help.html"), "text/html"));
app.MapGet("/support", () => Results.File(Path.Combine(folder, "Help.html"), "text/html"));

app.Run("http://localhost:5080");
