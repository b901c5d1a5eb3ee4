// The project's own namespaces that files import but use nothing from: one placeholder type each,
// because a using directive needs the namespace to hold a type.
namespace zenvazo.objects.viewobject { internal class Placeholder { } }
namespace zenvazo.objects.viewobject.@base { internal class Placeholder { } }
namespace lib_poker { internal class Placeholder { } }
namespace lib_flow { internal class Placeholder { } }
namespace Poker.General.Definition { internal class Placeholder { } }
namespace Solmerex { internal class Placeholder { } }
namespace Bravo.DataCaching { internal class Placeholder { } }
namespace Assets.lib_tournament_page.Scripts.View.JackpotArea.TournamentRewardWinningNumber { internal class Placeholder { } }
namespace Assets.lib_sound { internal class Placeholder { } }
namespace Assets.lib_slot.Scripts.View.Tribal { internal class Placeholder { } }
