/* Stand-in for the App Store (StoreKit) behind the app's native iOS plug-in, answering the GameObject
   "IOSStoreManager". Its catalogue is the text file named by IOS_STORE_CATALOGUE: one product a line,
   tab-separated: id, name, description, price. Nothing is paid here: only a test's own call to
   Store_TestMarkBought makes a product bought. Lists go both ways as ids joined by "|". */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

void UnitySendMessage(const char *gameObject, const char *methodName, const char *message);

typedef struct {
	char *text;
	size_t length;
} List;

static List bought;

static void Add(List *list, const char *item, size_t length)
{
	list->text = realloc(list->text, list->length + length + 2);
	if (list->length)
		list->text[list->length++] = '|';
	memcpy(list->text + list->length, item, length);
	list->length += length;
	list->text[list->length] = 0;
}

static void Send(const char *methodName, List *list)
{
	UnitySendMessage("IOSStoreManager", methodName, list->length ? list->text : "");
	free(list->text);
	*list = (List){0};
}

/* the next non-empty id of a "|" list, or 0 at its end */
static size_t NextId(const char **ids)
{
	*ids += strspn(*ids, "|");
	return strcspn(*ids, "|");
}

static int InList(List *list, const char *id, size_t length)
{
	const char *ids = list->length ? list->text : "";
	for (size_t n; (n = NextId(&ids)); ids += n)
		if (n == length && !strncmp(ids, id, n))
			return 1;
	return 0;
}

/* fills fields with the product's id, name, description and price from the catalogue */
static int Product(const char *id, size_t length, char *line, size_t size, char *fields[4])
{
	const char *path = getenv("IOS_STORE_CATALOGUE");
	FILE *f = path ? fopen(path, "r") : NULL;
	int found = 0;
	while (f && !found && fgets(line, size, f)) {
		line[strcspn(line, "\r\n")] = 0;
		char *at = line;
		for (int i = 0; i < 4; i++) {
			fields[i] = at;
			at += strcspn(at, "\t");
			if (*at)
				*at++ = 0;
		}
		found = strlen(fields[0]) == length && !strncmp(fields[0], id, length);
	}
	if (f)
		fclose(f);
	return found;
}

void Store_Init(const char *ids)
{
	List valid = {0}, invalid = {0};
	char line[1024], *fields[4];
	for (size_t n; (n = NextId(&ids)); ids += n)
		Add(Product(ids, n, line, sizeof line, fields) ? &valid : &invalid, ids, n);
	Send("ValidateProductFinish", &valid);
	if (invalid.length)
		Send("SendInvalidProductID", &invalid);
}

void Store_ProductInit(const char *ids)
{
	List index = {0}, id = {0}, name = {0}, description = {0}, price = {0}, isDownload = {0}, invalid = {0};
	char line[1024], *fields[4];
	for (size_t n; (n = NextId(&ids)); ids += n) {
		int found = Product(ids, n, line, sizeof line, fields);
		Add(&index, found ? "1" : "0", 1);
		if (!found) {
			Add(&invalid, ids, n);
			continue;
		}
		Add(&id, fields[0], strlen(fields[0]));
		Add(&name, fields[1], strlen(fields[1]));
		Add(&description, fields[2], strlen(fields[2]));
		Add(&price, fields[3], strlen(fields[3]));
		int isBought = InList(&bought, ids, n);
		Add(&isDownload, isBought ? "true" : "false", isBought ? 4 : 5);
	}
	Send("SendIndex", &index);
	Send("SendProductID", &id);
	Send("SendProductName", &name);
	Send("SendProductDescription", &description);
	Send("SendProductPrice", &price);
	Send("SendProductIsDownload", &isDownload);
	if (invalid.length)
		Send("SendInvalidProductID", &invalid);
}

void Store_PaymentRequest(const char *id)
{
	UnitySendMessage("IOSStoreManager", InList(&bought, id, strlen(id)) ? "UseProduct" : "CancelTransaction", id);
}

void Store_Restore(void)
{
	if (bought.length)
		UnitySendMessage("IOSStoreManager", "CompleteRestore", bought.text);
	else
		UnitySendMessage("IOSStoreManager", "CancelRestore", "Nothing to restore");
}

/* for tests only: the purchase that can't be made here */
void Store_TestMarkBought(const char *id)
{
	if (!InList(&bought, id, strlen(id)))
		Add(&bought, id, strlen(id));
}
