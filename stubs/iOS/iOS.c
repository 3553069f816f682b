/* Stand-in for the iOS app's native plugin: alert and confirm boxes, the web page, the location; answered by the player's commands.
   Three extra exports: UnityStub_SetSendMessage for the engine, UnityStub_Answer for the player's yes/no/web, UnityStub_Pending for tests. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef void (*SendFn)(const char* obj, const char* method, const char* msg);

enum { ALERT, CONFIRM, WEB };

typedef struct { int kind; char* text; char* obj; char* fun; } Box;

#define MAX_BOXES 32
static Box boxes[MAX_BOXES];
static int nboxes;
static SendFn send_fn;

static char* copy(const char* s) { return strdup(s ? s : ""); }

static void send_msg(const char* obj, const char* method, const char* msg)
{
    if (send_fn) send_fn(obj, method, msg);
    else fprintf(stderr, "[native] no SendMessage callback for %s.%s(%s)\n", obj, method, msg);
}

static void push(int kind, const char* text, const char* obj, const char* fun)
{
    if (nboxes == MAX_BOXES) { /* the oldest goes */
        free(boxes[0].text); free(boxes[0].obj); free(boxes[0].fun);
        memmove(boxes, boxes + 1, sizeof(Box) * (MAX_BOXES - 1));
        nboxes--;
    }
    boxes[nboxes].kind = kind;
    boxes[nboxes].text = copy(text);
    boxes[nboxes].obj = copy(obj);
    boxes[nboxes].fun = copy(fun);
    nboxes++;
    printf("[%s] %s\n", kind == ALERT ? "alert" : kind == CONFIRM ? "confirm" : "web", text ? text : "");
    fflush(stdout);
}

static void pop(void)
{
    nboxes--;
    free(boxes[nboxes].text); free(boxes[nboxes].obj); free(boxes[nboxes].fun);
}

void showAlertBox(const char* contents, const char* objName, const char* funName) { push(ALERT, contents, objName, funName); }

void showConfirmBox(const char* contents, const char* objName, const char* funName) { push(CONFIRM, contents, objName, funName); }

void showMiniWebView(const char* url) { push(WEB, url, "", ""); }

void setServerIPURL(const char* ipurl, const char* pid)
{
    fprintf(stderr, "[native] setServerIPURL %s %s\n", ipurl ? ipurl : "", pid ? pid : "");
}

/* Answers at once with "0,lat,lng,city" from GAME_LOCATION ("lat,lng,city"). */
void getLocation(const char* objName, const char* funName)
{
    const char* loc = getenv("GAME_LOCATION");
    char msg[512];
    snprintf(msg, sizeof msg, "0,%s", loc && *loc ? loc : "21.0285,105.8542,Hanoi");
    send_msg(objName ? objName : "", funName ? funName : "", msg);
}

void UnityStub_SetSendMessage(SendFn send) { send_fn = send; }

/* kind "yes" | "no" answers the newest box if it is an alert or confirm; "web" finishes (and "no" closes) the newest
   page if it is one. An alert sends "YES" either way, a confirm "YES" or "NO"; the login page sends
   Login.LoginByVietnam(text) when text is given; other pages (the shop, billing) only close and never pay. */
int UnityStub_Answer(const char* kind, const char* text)
{
    if (nboxes == 0 || !kind) return 0;
    Box* b = &boxes[nboxes - 1];
    int yes = strcmp(kind, "yes") == 0, no = strcmp(kind, "no") == 0, web = strcmp(kind, "web") == 0;
    if (b->kind == WEB) {
        if (!web && !no) return 0;
        if (web && strstr(b->text, "login") && text && *text) {
            char* answer = copy(text);
            pop();
            send_msg("Login", "LoginByVietnam", answer);
            free(answer);
        } else pop();
        return 1;
    }
    if (!yes && !no) return 0;
    {
        char* obj = copy(b->obj);
        char* fun = copy(b->fun);
        const char* reply = b->kind == CONFIRM && no ? "NO" : "YES";
        pop();
        send_msg(obj, fun, reply);
        free(obj); free(fun);
    }
    return 1;
}

const char* UnityStub_Pending(void) { return nboxes ? boxes[nboxes - 1].text : ""; }
