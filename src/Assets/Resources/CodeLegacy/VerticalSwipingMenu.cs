// The home screen's vertical pages (page 4 is the shop): the same paging as the horizontal menus.
public class VerticalSwipingMenu : HorizontalSwipingMenu
{
}
