// Stand-in for the translation-memory engine TMCompact.dll that 004_NGTM calls through NGTMEngineLibHandler.
// A small shared library (libTMCompact.so) answering the 26 commands of 003_NGTMModel in JSON. Each TM is a
// file <dir>/tm.json (dir = TMPath, or <TMsLocation>/<name>); the name->dir registry is <TMsLocation>/registry.json.
// With no TMsLocation (temp-DB init) TMs live in memory. Legacy .mtx/.txml files are read as JSON
// {"schema":{...},"props":{...mutable props...},"entries":[Entry,...]}. Schema version 2 is current; a TM file
// with "version":1 (entries without IDs) needs TMMigrate.
#include <nlohmann/json.hpp>
#include <algorithm>
#include <cstdint>
#include <ctime>
#include <cwctype>
#include <filesystem>
#include <fstream>
#include <map>
#include <mutex>
#include <regex>
#include <sstream>

using json = nlohmann::json;
namespace fs = std::filesystem;
typedef std::u16string u16;

namespace {
const int kVersion = 2;
struct TM { std::string dir; json d; int users = 0; };
struct View { json scope; std::vector<uint64_t> ids; std::vector<bool> heads; };
std::recursive_mutex mu;
std::mutex progMu;
std::map<std::string, int> progress;
std::string location;
std::map<std::string, TM> tms;
std::map<std::pair<std::string, std::string>, View> views;
const char* kResultNames[] = {"Inserted", "Updated", "NoChange", "TimeOut", "Error", "ReadOnlyTM",
                              "EntryAlreadyModified", "EmptySourceSegment", "TooManyTags", "TooLongSegment"};

const json& at(const json& j, const std::string& k) {
    static const json nil;
    if (j.is_object()) { auto it = j.find(k); if (it != j.end()) return *it; }
    return nil;
}
std::string S(const json& j, const std::string& k) { auto& v = at(j, k); return v.is_string() ? v.get<std::string>() : ""; }
int64_t I(const json& j, const std::string& k, int64_t d = 0) { auto& v = at(j, k); return v.is_number() ? v.get<int64_t>() : d; }
uint64_t U(const json& j, const std::string& k, uint64_t d = 0) { auto& v = at(j, k); return v.is_number() ? v.get<uint64_t>() : d; }
bool B(const json& j, const std::string& k) { auto& v = at(j, k); return v.is_boolean() && v.get<bool>(); }
std::string text(const json& e, const char* side) { return S(at(e, side), "text"); }
uint64_t now() { return (uint64_t)time(nullptr); }

u16 W(const std::string& s) {  // UTF-8 -> UTF-16
    u16 r; for (size_t i = 0; i < s.size();) {
        unsigned char c = s[i]; uint32_t cp; int n = c < 0x80 ? 1 : c < 0xE0 ? 2 : c < 0xF0 ? 3 : 4;
        cp = n == 1 ? c : c & (0xFF >> (n + 1));
        for (int k = 1; k < n && i + k < s.size(); k++) cp = (cp << 6) | (s[i + k] & 0x3F);
        i += n;
        if (cp >= 0x10000) { cp -= 0x10000; r += (char16_t)(0xD800 + (cp >> 10)); r += (char16_t)(0xDC00 + (cp & 0x3FF)); }
        else r += (char16_t)cp;
    }
    return r;
}
std::string N(const u16& s) {  // UTF-16 -> UTF-8
    std::string r; for (size_t i = 0; i < s.size(); i++) {
        uint32_t cp = s[i];
        if (cp >= 0xD800 && cp < 0xDC00 && i + 1 < s.size()) cp = 0x10000 + ((cp - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (cp < 0x80) r += (char)cp;
        else if (cp < 0x800) { r += (char)(0xC0 | cp >> 6); r += (char)(0x80 | (cp & 0x3F)); }
        else if (cp < 0x10000) { r += (char)(0xE0 | cp >> 12); r += (char)(0x80 | ((cp >> 6) & 0x3F)); r += (char)(0x80 | (cp & 0x3F)); }
        else { r += (char)(0xF0 | cp >> 18); r += (char)(0x80 | ((cp >> 12) & 0x3F)); r += (char)(0x80 | ((cp >> 6) & 0x3F)); r += (char)(0x80 | (cp & 0x3F)); }
    }
    return r;
}
u16 lower(u16 s) { for (auto& c : s) c = (char16_t)towlower(c); return s; }
bool contains(const std::string& hay, const std::string& needle, bool cs) {
    return cs ? hay.find(needle) != std::string::npos : lower(W(hay)).find(lower(W(needle))) != u16::npos;
}

// ---- similarity: 100 identical, 99 when only letter case / punctuation / whitespace differ, else edit distance
u16 norm(const u16& s, int f) {  // f bits: 1 collapse whitespace, 2 drop punctuation, 4 lower case
    u16 r; for (char16_t c : s) {
        if ((f & 2) && iswpunct(c)) continue;
        if ((f & 1) && iswspace(c)) { if (!r.empty() && r.back() != u' ') r += u' '; continue; }
        r += (f & 4) ? (char16_t)towlower(c) : c;
    }
    if ((f & 1) && !r.empty() && r.back() == u' ') r.pop_back();
    return r;
}
int similarity(const u16& a, const u16& b, int& freckles) {
    freckles = 0;
    if (a == b) return 100;
    if (norm(a, 7) == norm(b, 7)) {
        for (int k : {1, 2, 4}) if (norm(a, 7 & ~k) != norm(b, 7 & ~k)) freckles |= k;
        return 99;
    }
    u16 x = lower(a), y = lower(b);
    std::vector<size_t> p(y.size() + 1), q(y.size() + 1);
    for (size_t j = 0; j <= y.size(); j++) p[j] = j;
    for (size_t i = 1; i <= x.size(); i++) {
        q[0] = i;
        for (size_t j = 1; j <= y.size(); j++) q[j] = std::min({p[j] + 1, q[j - 1] + 1, p[j - 1] + (x[i - 1] != y[j - 1])});
        std::swap(p, q);
    }
    size_t m = std::max(x.size(), y.size());
    return std::min(98, (int)(100 * (m - p[y.size()]) / std::max<size_t>(m, 1)));
}

// ---- meta filters (FilterCondition / Filter / FilterSettings)
bool condOK(const json& c, const json& metas) {
    const json& v = at(at(metas, S(c, "fieldName")), "value");
    int mt = (int)I(c, "metaType"), op = (int)I(c, "operatorType");
    if (v.is_null()) return false;
    std::string s = v.is_string() ? v.get<std::string>() : v.dump();
    if (mt == 1) {
        std::string f = S(c, "filteringValue");
        bool r[] = {s == f, s != f, s.find(f) != std::string::npos, s.find(f) == std::string::npos};
        return r[op & 3];
    }
    if (mt == 2 || mt == 3) {
        std::string vals = "|" + s + "|"; size_t n = 0, total = 0;
        for (auto& f : at(c, "filteringValues")) { total++; if (vals.find("|" + f.get<std::string>() + "|") != std::string::npos) n++; }
        bool r[] = {n > 0, n == 0, n == total, n < total};
        return r[op & 3];
    }
    if (mt == 4 || mt == 5) {
        double x = v.is_number() ? v.get<double>() : atof(s.c_str());
        static const int dateOps[] = {2, 3, 4, 5, 6};
        if (mt == 5) op = dateOps[std::min(op, 4)];
        const json& fv = at(c, "filteringValue");
        double a = (fv.is_number() ? fv : at(c, "firstFilteringValue")).get<double>();
        double b = at(c, "secondFilteringValue").is_number() ? at(c, "secondFilteringValue").get<double>() : 1e300;
        bool r[] = {x == a, x != a, x < a, x <= a, x > a, x >= a, a <= x && x <= b};
        return r[std::min(op, 6)];
    }
    return false;
}
bool filterOK(const json& f, const json& metas, bool whenEmpty) {
    const json& cs = at(f, "filterConditions");
    if (!cs.is_array() || cs.empty()) return whenEmpty;
    for (auto& c : cs) if (condOK(c, metas)) return true;
    return false;
}
int penalty(const json& fs, const json& metas) {
    int p = 0;
    for (auto& g : at(fs, "filterGroups"))
        for (auto& f : at(g, "filters"))
            if (filterOK(f, metas, false)) { p += (int)I(f, "penalty"); if (B(g, "firstApplicable")) break; }
    return p;
}

// ---- storage
void writeFile(const fs::path& p, const json& d) {
    if (p.has_parent_path()) fs::create_directories(p.parent_path());
    std::ofstream o(p, std::ios::binary | std::ios::trunc);
    o << d.dump(-1, ' ', false, json::error_handler_t::replace);
    if (!o) throw std::runtime_error("Cannot write " + p.string());
}
json readFile(const fs::path& p) { std::ifstream i(p, std::ios::binary); if (!i) return json(); try { return json::parse(i); } catch (...) { return json(); } }
void save(TM& t) { t.d["lastModified"] = now(); if (!t.dir.empty()) writeFile(fs::path(t.dir) / "tm.json", t.d); }
void saveRegistry() {
    if (location.empty()) return;
    json r = json::object();
    for (auto& [n, t] : tms) if (!t.dir.empty()) r[n] = t.dir;
    writeFile(fs::path(location) / "registry.json", r);
}
void loadRegistry() {
    tms.clear(); views.clear();
    if (location.empty()) return;
    json r = readFile(fs::path(location) / "registry.json");
    if (r.is_object()) for (auto& [n, d] : r.items()) tms[n].dir = d.get<std::string>();
}
json newTM(const json& props, const std::string& db) {
    json d = {{"version", kVersion}, {"db", db}, {"props", props.is_object() ? props : json::object()}, {"nextId", 1},
              {"entries", json::array()}, {"deletedRoots", json::array()}};
    for (auto k : {"createProps", "mutableProps"}) if (!d["props"][k].is_object()) d["props"][k] = json::object();
    return d;
}
json normalized(const json& d) {  // a stored TM with every key present; no "version" means version 1
    if (!d.is_object()) return json();
    json base = newTM(at(d, "props"), S(d, "db")), props = base["props"];
    base.update(d); base["props"] = props;
    if (!d.contains("version")) base["version"] = 1;
    return base;
}
bool load(TM& t) {
    if (t.d.is_null()) t.d = normalized(readFile(fs::path(t.dir) / "tm.json"));
    return !t.d.is_null();
}
int schemaState(TM& t) { if (!load(t)) return 1; int64_t v = I(t.d, "version"); return v < kVersion ? 3 : v > kVersion ? 6 : 0; }
json& createProps(TM& t) { return t.d["props"]["createProps"]; }
json& mutableProps(TM& t) { return t.d["props"]["mutableProps"]; }
std::string defaultDir(const std::string& name) { return location.empty() ? "" : (fs::path(location) / name).string(); }
std::string canon(const std::string& p) { return fs::weakly_canonical(fs::absolute(p)).string(); }

bool fail(json& rep, const std::string& textMsg, const char* id = "UNKNOWN_ERROR") {
    rep["error"] = {{"text", textMsg}, {"exceptionId", id}};
    return false;
}
TM* acquire(const std::string& name, json& rep, bool anySchema = false) {
    auto it = tms.find(name);
    if (it == tms.end() || !load(it->second)) { fail(rep, "TM acquire failed."); return nullptr; }
    if (!anySchema && schemaState(it->second) != 0) { fail(rep, "TM schema is not compatible."); return nullptr; }
    it->second.d["lastUsed"] = now();
    return &it->second;
}
void setProgress(const std::string& id, int bp) { if (!id.empty()) { std::lock_guard<std::mutex> l(progMu); progress[id] = bp; } }

// ---- entries
json clean(const json& e) {
    json r = json::object();
    for (auto k : {"source", "target", "pContext", "nContext", "dContext", "metas"}) if (!at(e, k).is_null()) r[k] = e[k];
    return r;
}
int invalid(TM& t, const json& e) {
    if (B(mutableProps(t), "readOnly")) return 5;
    if (text(e, "source").empty()) return 7;
    if (at(at(e, "source"), "tags").size() > 255 || at(at(e, "target"), "tags").size() > 255) return 8;
    if (text(e, "source").size() > 65535 || text(e, "target").size() > 65535) return 9;
    return -1;
}
bool sameContext(TM& t, const json& a, const json& b) {
    int ctx = (int)I(createProps(t), "useContext");
    return ctx == 0 || (ctx == 1 ? S(a, "pContext") == S(b, "pContext") && S(a, "nContext") == S(b, "nContext")
                                 : S(a, "dContext") == S(b, "dContext"));
}
json* byRoot(TM& t, uint64_t root) { for (auto& x : t.d["entries"]) if (U(x, "rootId") == root) return &x; return nullptr; }
void replaceVersion(TM& t, json& x, json e) {  // a new version of x's lineage, with a new ID
    e["ID"] = t.d["nextId"]; t.d["nextId"] = U(t.d, "nextId") + 1;
    e["rootId"] = x["rootId"]; e["created"] = at(x, "created").is_null() ? json(now()) : x["created"]; e["modified"] = now();
    x = e;
}
// EntryAdd's rules; returns the AddEntryResultType and the stored entry's ID/rootId
int addEntry(TM& t, const json& in, uint64_t& id, uint64_t& root) {
    json e = clean(in); int code = invalid(t, e); id = root = 0;
    if (code >= 0) return code;
    bool multi = B(createProps(t), "allowMultipleTranslations");
    json* same = nullptr;
    for (auto& x : t.d["entries"])
        if (text(x, "source") == text(e, "source") && sameContext(t, x, e)) {
            if (clean(x) == e) { id = U(x, "ID"); root = U(x, "rootId"); return 2; }
            if (!multi && !same) same = &x;
        }
    if (at(in, "rootId").is_number()) same = byRoot(t, U(in, "rootId"));
    if (same) { replaceVersion(t, *same, e); code = 1; }
    else {
        uint64_t n = U(t.d, "nextId");
        e["ID"] = e["rootId"] = n; e["created"] = e["modified"] = now();
        t.d["nextId"] = n + 1; t.d["entries"].push_back(e); code = 0;
    }
    json& x = same ? *same : t.d["entries"].back();
    id = U(x, "ID"); root = U(x, "rootId");
    return code;
}
json extended(const json& x) {
    json r = x;
    r["contextHash"] = (uint64_t)std::hash<std::string>()(S(x, "pContext") + "\n" + S(x, "nContext"));
    r["dContextHash"] = (uint64_t)std::hash<std::string>()(S(x, "dContext"));
    json pairs = json::array(); const json &st = at(at(x, "source"), "tags"), &tt = at(at(x, "target"), "tags");
    for (size_t i = 0; i < st.size(); i++)
        for (size_t j = 0; j < tt.size(); j++) if (st[i] == tt[j]) { pairs.push_back({{"srcPos", i}, {"trgPos", j}}); break; }
    r["tagPairs"] = pairs;
    return r;
}

// ---- TM editor views
bool inView(const json& x, const json& f) {
    bool cs = B(f, "filterCaseSensitive");
    for (auto [k, side] : {std::pair<const char*, const char*>{"sourceWords", "source"}, {"targetWords", "target"}})
        for (auto& w : at(f, k)) if (!contains(text(x, side), w.get<std::string>(), cs)) return false;
    int64_t mod = I(x, "modified"), after = I(f, "modifiedAfter"), before = I(f, "modifiedBefore");
    if ((after > 0 && mod <= after) || (before > 0 && mod >= before)) return false;
    for (auto& r : at(f, "excludedRoles")) if (r == I(x, "role")) return false;
    return at(f, "metaFilter").is_null() || filterOK(at(f, "metaFilter"), at(x, "metas"), true);
}
void build(View& v, TM& t) {
    const json& sc = v.scope; std::vector<const json*> xs;
    for (auto& x : t.d["entries"]) if (inView(x, at(sc, "filter"))) xs.push_back(&x);
    int order = (int)I(sc, "sortOrder"); bool asc = B(sc, "ascending");
    auto key = [&](const json* x) -> json {
        return order == 1 ? json(text(*x, "source")) : order == 2 ? json(text(*x, "target")) : order == 3 ? at(*x, "modified") : at(*x, "rootId");
    };
    std::stable_sort(xs.begin(), xs.end(), [&](const json* a, const json* b) { return asc ? key(a) < key(b) : key(b) < key(a); });
    v.ids.clear(); v.heads.assign(xs.size(), true);
    if (U(sc, "duplicateRemovalOptions") != 0) {  // duplicates (same source and target) grouped, first one is the head
        std::map<std::string, size_t> first; std::vector<std::pair<size_t, size_t>> rank;
        for (size_t i = 0; i < xs.size(); i++) rank.push_back({first.emplace(text(*xs[i], "source") + '\1' + text(*xs[i], "target"), i).first->second, i});
        std::sort(rank.begin(), rank.end());
        std::vector<const json*> ys;
        for (size_t i = 0; i < rank.size(); i++) { ys.push_back(xs[rank[i].second]); v.heads[i] = i == 0 || rank[i].first != rank[i - 1].first; }
        xs = ys;
    }
    for (auto x : xs) v.ids.push_back(U(*x, "ID"));
}
std::vector<uint64_t> scoped(const View& v, const json& scope) {
    std::vector<bool> in(v.ids.size(), I(scope, "type") == 1);
    for (auto& i : at(scope, "list")) if (i.get<int64_t>() >= 0 && (size_t)i.get<int64_t>() < in.size()) in[i.get<size_t>()] = I(scope, "type") != 1;
    std::vector<uint64_t> r; for (size_t i = 0; i < in.size(); i++) if (in[i]) r.push_back(v.ids[i]);
    return r;
}
u16 replaceText(const u16& s, const u16& old, const u16& neu, bool cs, bool whole) {
    if (old.empty()) return s;
    u16 ls = cs ? s : lower(s), lo = cs ? old : lower(old), r; size_t pos = 0, p;
    while ((p = ls.find(lo, pos)) != u16::npos) {
        bool ok = !whole || ((p == 0 || !iswalnum(s[p - 1])) && (p + lo.size() == s.size() || !iswalnum(s[p + lo.size()])));
        r += s.substr(pos, p - pos) + (ok ? neu : s.substr(p, lo.size())); pos = p + lo.size();
    }
    return r + s.substr(pos);
}
void removeTags(json& seg, int how, const std::string& which) {  // 0 all, 1 inline, 2 structural (client kind), 3 one tag
    if (!seg.is_object()) return;
    u16 s = W(S(seg, "text")), r; json tags = json::array(); size_t k = 0, removed = 0;
    for (char16_t c : s) {
        if (c != u'\uFFFC') { r += c; continue; }
        json tag = k < at(seg, "tags").size() ? seg["tags"][k] : json::object(); k++;
        int ty = (int)I(tag, "type");
        if (how == 0 || (how == 1 && ty != 0) || (how == 2 && ty == 0) || (how == 3 && S(tag, "text") == which)) { removed++; continue; }
        r += c; tags.push_back(tag);
    }
    if (removed) seg["text"] = N(r), seg["tags"] = tags;
}

// ---- commands
bool run(const std::string& name, const json& c, json& rep) {
    if (name == "SetConfig") {
        if (S(c, "TMsLocation").empty()) return fail(rep, "TMsLocation is missing.");
        fs::create_directories(S(c, "TMsLocation")); location = S(c, "TMsLocation"); loadRegistry();
        return true;
    }
    if (name == "TMCreate" || name == "TMRestore") {
        bool create = name == "TMCreate"; std::string tm = S(c, create ? "TMToCreate" : "TMToRestore");
        if (tm.empty()) return fail(rep, "TM name is missing.");
        if (tms.count(tm)) return fail(rep, "TM already exists", "TMAlreadyExists");
        const json& cp = at(at(c, "props"), "createProps");
        if (create && B(cp, "allowMultipleTranslations") && I(cp, "useContext") != 0)
            return fail(rep, "In a TM+, you can either use multiple translations or context. The TM+ was not created.");
        std::string dir = S(c, create ? "TMPath" : "destination");
        if (dir.empty()) dir = defaultDir(tm);
        if (!dir.empty() && fs::exists(fs::path(dir) / "tm.json")) return fail(rep, "A TM already exists at " + dir);
        json d = create ? newTM(at(c, "props"), S(c, "db")) : normalized(readFile(S(c, "source")));
        if (!d.is_object()) return fail(rep, "Backup file cannot be read.");
        tms[tm] = TM{dir, d}; save(tms[tm]); saveRegistry();
        return true;
    }
    if (name == "TMRegister") {
        std::string tm = S(c, "TMToRegister"), dir = S(c, "TMPath");
        rep["TMAlreadyRegistered"] = false;
        for (auto& [n, t] : tms)
            if (!t.dir.empty() && !dir.empty() && canon(t.dir) == canon(dir)) {
                if (n == tm) { rep["TMAlreadyRegistered"] = true; return true; }
                return fail(rep, "Location registered for " + n, "TMAlreadyRegisteredWithLocationException");
            }
        if (tms.count(tm)) return fail(rep, "TM already exists", "TMAlreadyExists");
        if (tm.empty() || !fs::exists(fs::path(dir) / "tm.json")) return fail(rep, "No TM found at " + dir);
        tms[tm].dir = dir; saveRegistry();
        return true;
    }
    if (name == "TMList") {
        std::string pat = S(c, "pattern"); bool re = B(c, "useRegex");
        if (!re && !pat.empty()) pat = ".*" + std::regex_replace(std::regex_replace(std::regex_replace(pat, std::regex(R"([.^$|()\[\]{}+\\])"), "\\$&"), std::regex(R"(\*)"), ".*"), std::regex(R"(\?)"), ".") + ".*";
        std::regex rx(pat.empty() ? ".*" : pat);
        json list = json::array();
        for (auto& [n, t] : tms) {
            if (!std::regex_match(n, rx)) continue;
            int st = schemaState(t);
            list.push_back({{"name", n}, {"state", t.users > 0 ? 2 : 0}, {"useCount", t.users}, {"lastTouch", U(t.d, "lastModified")},
                            {"db", S(t.d, "db")}, {"dbVersion", std::to_string(I(t.d, "version"))}, {"location", t.dir},
                            {"useContext", t.d.is_null() ? 0 : I(createProps(t), "useContext")}, {"marked_to_delete", false},
                            {"generatedProps", {{"dbSchemaState", st}}}});
        }
        rep["result"] = {{"count", list.size()}, {"list", list}};
        return true;
    }
    if (name == "TMOpen") {
        TM* t = acquire(S(c, "TMToOpen"), rep, true); int st = t ? schemaState(*t) : 1;
        rep["result"] = {{"TMState", st ? 0 : 2}, {"TMStateStr", st ? "Closed" : "Opened"}, {"TMIsOpened", st == 0}, {"DBSchemaState", st}};
        if (!t) return false;
        if (st) return fail(rep, "TM schema is not compatible.");
        t->users++;
        return true;
    }
    if (name == "TMMigrate") {
        TM* t = acquire(S(c, "TMToMigrate"), rep, true); int st = t ? schemaState(*t) : 1;
        rep["result"] = {{"DBMigrationResult", st == 0 || st == 3 ? 0 : st == 6 ? 1 : 2}};
        if (!t) return false;
        if (st == 6) return fail(rep, "TM schema is newer than the engine.");
        if (st == 3) {  // version 1 -> 2: give every entry an ID, a root and time stamps
            json& es = t->d["entries"]; std::string pid = S(c, "progressID");
            for (size_t i = 0; i < es.size(); i++) {
                if (!es[i]["ID"].is_number()) { es[i]["ID"] = U(t->d, "nextId"); t->d["nextId"] = U(t->d, "nextId") + 1; }
                if (!es[i]["rootId"].is_number()) es[i]["rootId"] = es[i]["ID"];
                if (!es[i]["modified"].is_number()) es[i]["created"] = es[i]["modified"] = now();
                setProgress(pid, (int)((i + 1) * 10000 / es.size()));
            }
            t->d["version"] = kVersion; save(*t); setProgress(pid, 10000);
        }
        return true;
    }
    if (name == "TMRename") {
        std::string o = S(c, "TMOld"), n = S(c, "TMNew"), dir = S(c, "TMNewPath");
        TM* t = acquire(o, rep, true);
        if (!t) return false;
        if (tms.count(n)) return fail(rep, "TM already exists", "TMAlreadyExists");
        if (dir.empty()) dir = t->dir == defaultDir(o) ? defaultDir(n) : t->dir;
        if (dir != t->dir && !t->dir.empty()) {
            if (fs::exists(fs::path(dir) / "tm.json")) return fail(rep, "A TM already exists at " + dir);
            fs::create_directories(dir); fs::rename(fs::path(t->dir) / "tm.json", fs::path(dir) / "tm.json");
            std::error_code ec; fs::remove(t->dir, ec);  // only when empty
        }
        TM moved = *t; moved.dir = dir; tms.erase(o); tms[n] = moved;
        for (auto it = views.begin(); it != views.end();) it = it->first.first == o ? views.erase(it) : std::next(it);
        save(tms[n]); saveRegistry();
        return true;
    }
    if (name == "TMDetach" || name == "TMDelete") {
        std::string tm = S(c, name == "TMDelete" ? "TMToDelete" : "TMToDetach");
        auto it = tms.find(tm);
        if (it == tms.end()) return fail(rep, "TM acquire failed.");
        if (name == "TMDelete" && !it->second.dir.empty()) {
            fs::remove(fs::path(it->second.dir) / "tm.json"); std::error_code ec; fs::remove(it->second.dir, ec);
        }
        for (auto v = views.begin(); v != views.end();) v = v->first.first == tm ? views.erase(v) : std::next(v);
        tms.erase(it); saveRegistry();
        return true;
    }
    if (name == "TMBackup") {
        TM* t = acquire(S(c, "TMToBackup"), rep, true);
        if (!t) return false;
        fs::path dest = S(c, "destination");
        if (dest.empty()) return fail(rep, "Destination is missing.");
        if (fs::is_directory(dest)) dest /= S(c, "TMToBackup") + ".tmbak";
        writeFile(dest, t->d);
        rep["result"] = {{"lastModified", U(t->d, "lastModified")}};
        return true;
    }
    if (name == "TMImport") {
        std::string tm = S(c, "TM"), path = S(c, "path"), pid = S(c, "progressID");
        TM* t = acquire(tm, rep);
        if (!t) return false;
        setProgress(pid, 0);
        if (!fs::is_regular_file(path)) return fail(rep, "Import file doesn't exist.");
        std::string ext = fs::path(path).extension().string(); std::transform(ext.begin(), ext.end(), ext.begin(), ::tolower);
        if (ext != ".mtx" && ext != ".txml") return fail(rep, "Invalid import file type.");
        if (B(mutableProps(*t), "readOnly")) return fail(rep, "Importing to read-only TM is not allowed.");
        json f = readFile(path);
        if (!f.is_object()) return fail(rep, "Import file cannot be read.");
        const json &schema = at(f, "schema"), &props = at(f, "props"), &ts = at(mutableProps(*t), "schema");
        if (!schema.is_null() && ts.is_object() && !ts.empty() && schema != ts) return fail(rep, "Schema import failed");
        if (!props.is_null() && !props.is_object()) return fail(rep, "PropsSet() failed");
        if (schema.is_object()) mutableProps(*t)["schema"] = schema;
        if (props.is_object()) mutableProps(*t).update(props);
        const json& es = at(f, "entries"); uint64_t id, root; size_t i = 0;
        for (auto& e : es) { addEntry(*t, e, id, root); setProgress(pid, (int)(++i * 10000 / es.size())); }
        save(*t); setProgress(pid, 10000);
        return true;
    }
    if (name == "TMPropsGet" || name == "TMPropsSet") {
        TM* t = acquire(S(c, "TM"), rep, true);
        if (!t) return false;
        if (name == "TMPropsSet") {
            const json& mp = at(at(c, "props"), "mutableProps");
            if (mp.is_object()) mutableProps(*t).update(mp);
            save(*t);
            return true;
        }
        size_t editors = 0; for (auto& [k, v] : views) editors += k.first == S(c, "TM");
        rep["result"] = {{"name", S(c, "TM")}, {"size", t->d["entries"].size()}, {"db", S(t->d, "db")}, {"dbVersion", std::to_string(I(t->d, "version"))},
                         {"props", t->d["props"]}, {"directory", t->dir}, {"lastModified", U(t->d, "lastModified")},
                         {"lastUsed", U(t->d, "lastUsed")}, {"currentEditorCount", editors}, {"dbSchemaState", schemaState(*t)},
                         {"version", I(t->d, "version")}, {"success", true}};
        return true;
    }
    // entry commands; EntryAdd, EntryUpdate and EntryDel always carry "result"
    bool isAdd = name == "EntryAdd", isUpd = name == "EntryUpdate", isDel = name == "EntryDel";
    auto res = [&](int n, uint64_t id = 0, uint64_t root = 0) {
        rep["result"] = {{"elapsed", 0}, {"resultN", n}, {"resultS", kResultNames[n]}};
        if (isAdd) { rep["result"]["ID"] = id; rep["result"]["rootId"] = root; }
        if (isUpd) rep["result"]["legacyCode"] = 0;
        if (isDel && n == 4) rep["result"]["resultS"] = "Entry not found";
        if (isDel && n == 1) rep["result"]["resultS"] = "Deleted";
        return n < 3;
    };
    if (name == "Concordance") rep["result"] = json::array(), rep["totalResultsNum"] = 0;
    TM* t = acquire(S(c, "TM"), rep);
    if (!t) return (isAdd || isUpd || isDel) ? res(4) : false;
    json& es = t->d["entries"];
    if (isAdd) {
        uint64_t id, root; int n = addEntry(*t, at(c, "entry"), id, root);
        if (n < 2) save(*t);
        return res(n, id, root);
    }
    if (isUpd) {
        json e = clean(at(c, "entry")); int n = invalid(*t, e);
        if (n >= 0) return res(n);
        const json& in = at(c, "entry");
        json* x = byRoot(*t, U(in, "rootId", U(in, "ID")));
        if (!x) return res(4);
        if (U(in, "ID", UINT64_MAX) != UINT64_MAX && U(in, "ID") != U(*x, "ID")) return res(6);
        if (clean(*x) == e) return res(2);
        replaceVersion(*t, *x, e); save(*t);
        return res(1);
    }
    if (isDel) {
        if (B(mutableProps(*t), "readOnly")) return res(5);
        uint64_t id = U(c, "ID"); bool byRoot = B(c, "byRootID"); size_t before = es.size();
        for (size_t i = es.size(); i-- > 0;)
            if (U(es[i], byRoot ? "rootId" : "ID") == id) { t->d["deletedRoots"].push_back(es[i]["rootId"]); es.erase(i); }
        if (es.size() == before) return res(4);
        save(*t);
        return res(1);
    }
    if (name == "EntryGet") {
        std::vector<const json*> xs; for (auto& x : es) xs.push_back(&x);
        std::sort(xs.begin(), xs.end(), [](const json* a, const json* b) { return U(*a, "ID") < U(*b, "ID"); });
        json page = json::array();
        for (uint64_t i = U(c, "from"); i < xs.size() && page.size() < U(c, "count"); i++) page.push_back(extended(*xs[i]));
        rep["result"] = {{"elapsed", 0}, {"entries", page}};
        return true;
    }
    if (name == "EntryGetByRootID") {
        uint64_t root = U(c, "rootID"); json* x = byRoot(*t, root);
        rep["result"] = {{"elapsed", 0}, {"getResult", x ? 0 : std::count(t->d["deletedRoots"].begin(), t->d["deletedRoots"].end(), json(root)) ? 1 : 2}};
        if (x) rep["result"]["entry"] = extended(*x);
        return true;
    }
    if (name == "Lookup") {
        const json& s = at(c, "TMSettings"); bool rev = B(s, "reverseLookup");
        int64_t minScore = I(s, "minScore", 50), maxSize = I(s, "maxResultSize", 10);
        json results = json::array();
        for (auto& q : at(c, "queries")) {
            u16 qt = W(text(q, "segment")); json hits = json::array();
            for (auto& x : es) {
                int fr; int score = similarity(qt, W(text(x, rev ? "target" : "source")), fr);
                if (score == 100 && I(createProps(*t), "useContext") != 0 && sameContext(*t, x, q)) score = 101;
                score = std::max(0, score - penalty(at(s, "filterSettings"), at(x, "metas")));
                if (score < minScore) continue;
                json h = x;
                if (rev) { h["source"] = x["target"]; h["target"] = x["source"]; }
                h["_score"] = score; h["freckles"] = fr; h["fragmentHit"] = false; h["luToDestTags"] = json::array();
                hits.push_back(h);
            }
            std::stable_sort(hits.begin(), hits.end(), [](const json& a, const json& b) { return I(a, "_score") > I(b, "_score"); });
            json kept = json::array();
            for (auto& h : hits)
                if ((int64_t)kept.size() < maxSize && (!B(s, "bestOnly") || I(h, "_score") == I(hits[0], "_score"))) kept.push_back(h);
            if (B(s, "unambiguityCheck"))  // unambiguous when all top-scored hits give the same target
                for (auto& h : kept) h["unambiguity"] = std::all_of(kept.begin(), kept.end(), [&](const json& o) {
                    return I(o, "_score") < I(kept[0], "_score") || text(o, "target") == text(kept[0], "target"); }) ? 0 : 1;
            results.push_back({{"elapsed1", 0}, {"elapsed2", 0}, {"elapsed3", 0}, {"elapsed4", 0}, {"hits", kept}});
        }
        rep["results"] = results;
        return true;
    }
    if (name == "Concordance") {
        bool cs = B(c, "caseSensitive"); const char* side = B(c, "targetSearch") ? "target" : "source";
        const char* other = B(c, "targetSearch") ? "source" : "target";
        std::vector<const json*> xs;
        auto v = views.find({S(c, "TM"), S(c, "scopeHandle")});
        for (auto& x : es) if (v == views.end() || std::count(v->second.ids.begin(), v->second.ids.end(), U(x, "ID"))) xs.push_back(&x);
        struct Item { json j; u16 key; };
        std::vector<Item> items;
        const json& sp = at(c, "hitSortParams"); std::string col = S(sp, "column");
        std::map<std::string, int> trans;
        for (auto x : xs) {
            u16 s = W(text(*x, side)), ls = cs ? s : lower(s), o = W(text(*x, other)); json ranges = json::array(); bool all = true;
            std::vector<std::pair<size_t, size_t>> rs;
            for (auto& term : at(c, "searchFor")) {
                u16 tt = cs ? W(term.get<std::string>()) : lower(W(term.get<std::string>())); bool found = false;
                for (size_t p = tt.empty() ? u16::npos : ls.find(tt); p != u16::npos; p = ls.find(tt, p + tt.size())) { rs.push_back({p, tt.size()}); found = true; }
                all = all && found;
            }
            if (!all || rs.empty()) continue;
            std::sort(rs.begin(), rs.end());
            for (auto [p, n] : rs) ranges.push_back({{"start", p}, {"length", n}});
            // probable translation: the words of the other side at the same relative position
            size_t a = rs[0].first * o.size() / std::max<size_t>(s.size(), 1), b = (rs[0].first + rs[0].second) * o.size() / std::max<size_t>(s.size(), 1);
            while (a > 0 && !iswspace(o[a - 1])) a--;
            while (b < o.size() && !iswspace(o[b])) b++;
            json tr = json::array(); if (b > a) { tr.push_back({{"start", a}, {"length", b - a}, {"score", 0.5}}); trans[N(o.substr(a, b - a))]++; }
            u16 key = col == "Pre" ? s.substr(0, rs[0].first) : col == "Mid" ? s.substr(rs[0].first, rs[0].second)
                    : col == "Suf" ? s.substr(rs[0].first + rs[0].second) : col == "Src" ? W(text(*x, "source")) : col == "Tgt" ? W(text(*x, "target"))
                    : col == "Met" ? W(std::to_string(10000000000000ULL + U(*x, S(sp, "firstLast") == "Fst" ? "created" : "modified"))) : u16();
            items.push_back(Item{json{{"txtRanges", ranges}, {"transRanges", tr}, {"entry", *x}}, lower(key)});
        }
        if (col != "Non") std::stable_sort(items.begin(), items.end(), [&](const Item& a, const Item& b) { return B(sp, "ascending") ? a.key < b.key : b.key < a.key; });
        json out = json::array();
        for (auto& it : items) if (I(c, "limit") <= 0 || (int64_t)out.size() < I(c, "limit")) out.push_back(it.j);
        rep["result"] = out; rep["totalResultsNum"] = items.size();
        const json& ts = at(c, "transSettings");
        if (ts.is_object() && !items.empty()) {
            std::vector<std::pair<double, std::string>> cand;
            for (auto& [e, n] : trans) cand.push_back({(double)n / items.size(), e});
            std::sort(cand.rbegin(), cand.rend());
            json tres = json::array();
            for (auto& [sc, e] : cand)
                if (sc * 100 >= I(ts, "absScoreLimit") && sc * 100 >= cand[0].first * I(ts, "relScoreLimit") && (int64_t)tres.size() < I(ts, "topScoreCount", 1000))
                    tres.push_back({{"score", sc}, {"expression", e}});
            rep["transResult"] = tres;
        }
        return true;
    }
    // TM editor
    std::pair<std::string, std::string> key{S(c, "TM"), S(c, "scopeHandle")};
    if (name == "TMEStart") {
        View& v = views[key]; v.scope = at(c, "scope"); build(v, *t);
        rep["result"] = {{"size", v.ids.size()}};
        return true;
    }
    auto v = views.find(key);
    if (v == views.end()) return fail(rep, "Unknown scope handle.");
    if (name == "TMEEnd") { views.erase(v); rep["result"] = json::object(); return true; }
    if (name == "TMEWindow") {
        json r = json::array();
        for (auto& i : at(c, "scopeIndexList")) {
            int64_t k = i.get<int64_t>();
            for (auto& x : es) if (k >= 0 && (size_t)k < v->second.ids.size() && U(x, "ID") == v->second.ids[k])
                r.push_back({{"scopeIndex", k}, {"entry", x}, {"dupClusterHead", (bool)v->second.heads[k]}});
        }
        rep["results"] = r;
        return true;
    }
    if (name == "TMECommit") {
        if (B(mutableProps(*t), "readOnly")) return fail(rep, "TM is read-only.");
        std::string before = es.dump();
        auto renew = [&](json& x, json e) {  // the new version's ID takes the old one's place in the session
            uint64_t old = U(x, "ID"); replaceVersion(*t, x, e);
            std::replace(v->second.ids.begin(), v->second.ids.end(), old, U(x, "ID"));
        };
        for (auto& op : at(c, "operations")) {
            int type = (int)I(op, "type"); std::vector<uint64_t> ids = scoped(v->second, at(op, "scope"));
            uint64_t id, root;
            if (type == 0) addEntry(*t, at(op, "entry"), id, root);
            if (type == 2) if (json* x = byRoot(*t, U(at(op, "entry"), "rootId"))) renew(*x, clean(at(op, "entry")));
            for (size_t i = es.size(); i-- > 0;) {
                if (!std::count(ids.begin(), ids.end(), U(es[i], "ID"))) continue;
                json& x = es[i];
                if (type == 1) { t->d["deletedRoots"].push_back(x["rootId"]); es.erase(i); continue; }
                json e = clean(x);
                if (type == 3)
                    for (auto sd : {"target", "source"})
                        if (I(op, "placeToSearch") == 2 || (I(op, "placeToSearch") == 1) == (sd[0] == 's'))
                            if (e.contains(sd)) e[sd]["text"] = N(replaceText(W(text(e, sd)), W(S(op, "oldText")), W(S(op, "newText")), B(op, "caseSensitive"), B(op, "onlyWholeWords")));
                if (type == 4) for (auto sd : {"source", "target"}) if (e.contains(sd)) removeTags(e[sd], (int)I(op, "tagRemoveType"), S(op, "tagToRemove"));
                if (type == 5 && at(op, "metas").is_object()) { if (!e["metas"].is_object()) e["metas"] = json::object(); e["metas"].update(op["metas"]); }
                if (e != clean(x)) renew(x, e);
            }
        }
        bool modified = es.dump() != before;
        if (modified) save(*t);
        build(v->second, *t);
        rep["result"] = {{"modified", modified}};
        return true;
    }
    return fail(rep, "Unknown command " + name);
}

struct Reply { std::string text; };
}  // namespace

extern "C" {
int32_t TMCompactInit(const uint8_t* config, uint64_t len) {
    try {
        json cfg = json::parse(std::string((const char*)config, len));
        std::lock_guard<std::recursive_mutex> l(mu);
        location = S(cfg, "TMsLocation");
        if (!location.empty()) fs::create_directories(location);
        loadRegistry();
        return 1;
    } catch (...) { return 0; }
}

int32_t TMCompactCreateAndExecuteCommand(const uint8_t* cmd, uint64_t len, void** created, const uint8_t** reply, uint64_t* replyLen) {
    json rep = json::object(); bool ok = false;
    try {
        json req = json::parse(std::string((const char*)cmd, len));
        const json& c = at(req, "command");
        rep["command"] = c.is_object() ? c : json::object();
        std::string name = S(c, "name");
        if (name == "GetProgress") {  // answered beside a running import or migration
            ok = at(c, "progressID").is_string();
            std::lock_guard<std::mutex> l(progMu);
            if (ok) rep["result"] = {{"bp", progress.count(S(c, "progressID")) ? progress[S(c, "progressID")] : 0}};
            else fail(rep, "progressID is missing.");
        } else {
            std::lock_guard<std::recursive_mutex> l(mu);
            ok = run(name, c, rep);
        }
    } catch (const std::exception& e) { ok = fail(rep, e.what()); }
    catch (...) { ok = fail(rep, "Internal error."); }
    auto* r = new Reply{rep.dump(-1, ' ', false, json::error_handler_t::replace)};
    *created = r; *reply = (const uint8_t*)r->text.data(); *replyLen = r->text.size();
    return ok ? 1 : 0;
}

void TMCompactDestroyCommand(void* created) { delete (Reply*)created; }

// Every change is already on disk, so finishing only has to be safe to call at any time and from any thread.
int32_t TMCompactFinish() { return 1; }
}
