/* Stand-in for Windows' wininet.dll: only InternetGetConnectedState, which Internet.Connected()
   calls. Mono loads this as libwininet.so for DllImport("wininet.dll"). It answers true, with the
   LAN flag, when a network interface other than loopback is up and running; false otherwise. */
#include <ifaddrs.h>
#include <net/if.h>

#define INTERNET_CONNECTION_LAN 0x02

int InternetGetConnectedState(int *flags, int reserved)
{
    struct ifaddrs *list, *item;
    int connected = 0;

    (void)reserved;
    if (flags)
        *flags = 0;
    if (getifaddrs(&list) != 0)
        return 0;
    for (item = list; item; item = item->ifa_next)
        if ((item->ifa_flags & IFF_UP) && (item->ifa_flags & IFF_RUNNING) && !(item->ifa_flags & IFF_LOOPBACK))
            connected = 1;
    freeifaddrs(list);
    if (connected && flags)
        *flags = INTERNET_CONNECTION_LAN;
    return connected;
}
