// Stand-ins for two third-party namespaces that SAICSmartAICar and CRaceManager import but whose
// types they do not use (a road tool and an AI car package): an empty declaration each.
namespace EasyRoads3Dv3 { }
namespace AI.AI_Smart { }
