/* Stand-in for the tuner SDK's cloud tunnel manager: it logs in to the cloud server that the
   data file describes and starts tunnels, reporting each step through the manager's callback.

   One [tunnel] record per account that the server knows:
     username=tuner01     the account (StartTunnel's username); an unknown one fails the login
                          with LOGIN_INCORRECT_USERNAME (2)
     login=0              the server's answer to the login: an event code 0-7, 0 success
     presence=10          the presence event after the login: an event code 10-19
     result=20            the answer to a tunnel start: an event code 20-28, 20 success
     entry=50001          the entry value of the tunnel event (missing: the tunnel number)
   StartTunnel reports the login (LOGIN_ALREADY_AUTHENTICATED once logged in), then the presence
   after a new login, then the tunnel start (TUNNEL_START_ALREADY_BEGUN for a running tunnel);
   the login and presence events carry no entry. DestroyManager logs out (LOGOUT_SUCCESS) and
   stops the tunnels. bmxsdk_xmpp_event(code, entry) plays an event that the server or the network
   pushes to every manager (a presence change, a connectivity or ping error ...). */
#include <stdlib.h>
#include <string.h>
#include "sdk.h"

enum { LOGIN_SUCCESS = 0, LOGIN_ALREADY_AUTHENTICATED = 1, LOGIN_INCORRECT_USERNAME = 2, LOGOUT_SUCCESS = 8,
       SET_PRESENCE_ONLINE = 10, TUNNEL_START_SUCCESS = 20, TUNNEL_START_ALREADY_BEGUN = 21,
       TUNNEL_START_INITIALIZATION_FAILED = 26, MAX_TUNNELS = 32 };

typedef void (*pxjf_event_cb)(int32_t eventCode, void *context, const int32_t *entry);

typedef struct NativeManager {
    struct NativeManager *next;
    int32_t retry_count;
    pxjf_event_cb callback;
    void *context;
    int logged_in, tunnel_count;
    uint32_t tunnels[MAX_TUNNELS];  /* the numbers of the running tunnels */
} NativeManager;

static NativeManager *managers;

static void raise_event(NativeManager *m, int32_t code, const int32_t *entry)
{
    if (m->callback != NULL) m->callback(code, m->context, entry);
}

NativeManager *CreateManager(int32_t retryCount, pxjf_event_cb callback, void *context)
{
    NativeManager *m = calloc(1, sizeof *m);
    if (m == NULL) return NULL;
    m->retry_count = retryCount;
    m->callback = callback;
    m->context = context;
    m->next = managers;
    managers = m;
    return m;
}

int32_t StartTunnel(NativeManager *m, const char *id, uint32_t idLength, const char *username, uint32_t usernameLength,
                    uint32_t flags, uint32_t number)
{
    int account = -1, running = 0;
    int32_t code, entry;
    (void)flags;
    if (m == NULL || id == NULL || username == NULL || idLength == 0 || usernameLength == 0) return BMX_INVALID_ARGUMENT;
    bmx_data_load();
    for (int i = 0; i < bmx_data_count("tunnel") && account < 0; i++) {
        const char *known = bmx_data_get("tunnel", i, "username");
        if (known != NULL && strcmp(known, username) == 0) account = i;
    }
    if (m->logged_in) {
        raise_event(m, LOGIN_ALREADY_AUTHENTICATED, NULL);
    } else {
        code = account < 0 ? LOGIN_INCORRECT_USERNAME : (int32_t)bmx_data_num("tunnel", account, "login", LOGIN_SUCCESS);
        raise_event(m, code, NULL);
        if (code != LOGIN_SUCCESS) return BMX_NO_ERROR;
        m->logged_in = 1;
        raise_event(m, (int32_t)bmx_data_num("tunnel", account, "presence", SET_PRESENCE_ONLINE), NULL);
    }
    for (int t = 0; t < m->tunnel_count; t++) running |= m->tunnels[t] == number;
    code = running ? TUNNEL_START_ALREADY_BEGUN
         : m->tunnel_count == MAX_TUNNELS ? TUNNEL_START_INITIALIZATION_FAILED
         : (int32_t)bmx_data_num("tunnel", account, "result", TUNNEL_START_SUCCESS);
    if (code == TUNNEL_START_SUCCESS) m->tunnels[m->tunnel_count++] = number;
    entry = (int32_t)bmx_data_num("tunnel", account, "entry", number);
    raise_event(m, code, &entry);
    return BMX_NO_ERROR;
}

int32_t DestroyManager(NativeManager *m, uint32_t flags)
{
    (void)flags;
    if (m == NULL) return BMX_INVALID_ARGUMENT;
    m->tunnel_count = 0;
    if (m->logged_in) {
        m->logged_in = 0;
        raise_event(m, LOGOUT_SUCCESS, NULL);
    }
    return BMX_NO_ERROR;
}

void ReleaseManager(NativeManager *m)
{
    NativeManager **p = &managers;
    while (*p != NULL && *p != m) p = &(*p)->next;
    if (*p != NULL) *p = m->next;
    free(m);
}

/* For tests: an event that the server or the network pushes (entry may be NULL). */
void bmxsdk_xmpp_event(int32_t code, const int32_t *entry)
{
    for (NativeManager *m = managers; m != NULL; m = m->next) raise_event(m, code, entry);
}
