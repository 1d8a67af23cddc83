// The first commit names the setting tables under FY.GameData too; they live once in TELRELIN.GameData.
// 45 files import only FY.GameData, so the tables are imported project-wide and FY.GameData stays an empty namespace.
global using TELRELIN.GameData;

namespace FY.GameData { }
